/*
 * Spreads metric traffic over a fixed array of lazily created publishers, four slots per
 * processor, all built from one config. Each Publisher read picks a random slot and fills it on
 * first use. Dispose flushes the created publishers, reporting errors through OnError, and then
 * empties the array.
 */
using System;
using System.Threading;

namespace LanvaRen.UEM.Telemetry.StatsD
{
	internal sealed class MetricsPublisherPool : IDisposable, IFlushable
	{
		private readonly IMetricsPublisher[] publisherPool;
		private readonly Func<IMetricsPublisher> getNewMetricsPublisher;
		private bool disposed;

		internal MetricsPublisherPool()
			: this(ClientConfig.GetFromConfigurationFileOrDefault(), MetricsPublisherFactory.GetNew)
		{
		}

		internal MetricsPublisherPool(ClientConfig config, Func<ClientConfig, IMetricsPublisher> newMetricsPublisher)
		{
			this.publisherPool = CreatePool();
			this.getNewMetricsPublisher = () => newMetricsPublisher(config);
			this.CurrentConfig = config;
		}

		~MetricsPublisherPool()
		{
			// The finalizer path only marks the pool disposed and neither flushes nor touches
			// other objects.
			this.Dispose(false);
		}

		public ClientConfig CurrentConfig { get; }

		public IMetricsPublisher Publisher
		{
			get
			{
				// The slot is picked with a per-thread Random, so with 8 processors the index
				// falls in 0..31.
				var index = RandomEx.Shared.Next(0, this.publisherPool.Length);
				var publisher = this.publisherPool[index];
				if (publisher == null)
				{
					publisher = this.getNewMetricsPublisher();
					// Two threads may build a publisher for the same empty slot, and only the
					// first one stored is kept. The losing instance is disposed if it is
					// disposable, and the stored one is returned in its place.
					var existing = Interlocked.CompareExchange(ref this.publisherPool[index], publisher, null);
					if (existing != null)
					{
						(publisher as IDisposable)?.Dispose();
						publisher = existing;
					}
				}

				return publisher;
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		void IFlushable.Flush()
		{
			this.DoFlushAll();
		}

		private static IMetricsPublisher[] CreatePool()
		{
			return new IMetricsPublisher[Environment.ProcessorCount * 4];
		}

		private void Dispose(bool disposing)
		{
			if (this.disposed)
			{
				return;
			}

			if (disposing)
			{
				this.DoFlushAll();
				if (this.publisherPool != null)
				{
					Array.Clear(this.publisherPool, 0, this.publisherPool.Length);
				}
			}

			this.disposed = true;
		}

		private void DoFlushAll()
		{
			var publishers = this.publisherPool;
			foreach (var publisher in publishers)
			{
				// Empty slots cast to null and are skipped. A publisher that cannot be cast to
				// IFlushable, or that fails while flushing, is reported without stopping the loop.
				try
				{
					((IFlushable)publisher)?.Flush();
				}
				catch (Exception ex)
				{
					TelemetryBuilder.ReportError(this, ex);
				}
			}
		}
	}
}
