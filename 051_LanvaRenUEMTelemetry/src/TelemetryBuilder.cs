/*
 * Holds the process-wide publisher pool and replaces it when telemetry is enabled, disabled or
 * reconfigured. The first pool is built from the config file or defaults when the type is first
 * used. Reads go through a volatile field, while replacements and flushes are serialized by one
 * lock. Errors raised across the library are surfaced through the OnError event.
 */
using System;
using System.Collections.Generic;
using StatsDMetricsPublisherPool = LanvaRen.UEM.Telemetry.StatsD.MetricsPublisherPool;

namespace LanvaRen.UEM.Telemetry
{
	public static class TelemetryBuilder
	{
		private static readonly object Locker = new object();
		private static volatile StatsDMetricsPublisherPool publisherPool = new StatsDMetricsPublisherPool();

		public static event EventHandler<ErrorEventArgs> OnError;

		public static IMetricsPublisher Publisher
		{
			get { return publisherPool.Publisher; }
		}

		public static ClientConfig CurrentConfiguration
		{
			get { return publisherPool.CurrentConfig; }
		}

		public static bool IsTelemetryEnabled
		{
			get { return publisherPool.CurrentConfig.CollectorType != MetricsCollector.Null; }
		}

		public static IMetricsPublisher GetPublisherForConfiguration(ClientConfig clientConfig)
		{
			return MetricsPublisherFactory.GetNew(clientConfig);
		}

		public static void EnableTelemetry()
		{
			// Enabling reloads the file or default config, so settings changed in code since
			// startup are not carried over.
			if (!IsTelemetryEnabled)
			{
				var defaultConfig = ClientConfig.GetFromConfigurationFileOrDefault();
				ReconfigurePublisher(defaultConfig);
			}
		}

		public static void DisableTelemetry()
		{
			if (IsTelemetryEnabled)
			{
				// Disabling installs a Null-collector config, so the factory hands out null
				// publishers.
				var config = ClientConfig.CustomConfigFactory(MetricsCollector.Null);
				ReconfigurePublisher(config);
			}
		}

		public static string NormalizeName(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return string.Empty;
			}

			var words = new List<string>();
			var start = 0;
			var chars = name.ToCharArray();

			var previousChar = '\0';
			// Scanning starts at the second character with previousChar set to '\0', so a capital
			// there always splits. "ABC" becomes "a-b-c" and "RequestSize" becomes "request-size",
			// but "Request Size" stays "request size" because a capital after whitespace does not
			// split.
			for (var i = 1; i < name.Length; ++i)
			{
				if (char.IsUpper(name[i]) && !char.IsWhiteSpace(previousChar))
				{
					words.Add(name.Substring(start, i - start).ToLowerInvariant());
					start = i;
				}

				previousChar = name[i];
			}

			words.Add(new string(chars, start, chars.Length - start).ToLowerInvariant());
			return string.Join("-", words);
		}

		internal static void FlushAll()
		{
			lock (Locker)
			{
				// Disposes the current pool, flushing its publishers, but leaves it installed.
				publisherPool?.Dispose();
			}
		}

		internal static void ReportError(object sender, Exception ex)
		{
			try
			{
				// Exceptions from handlers are swallowed, so reporting an error never throws back
				// into the library.
				OnError?.Invoke(sender, new ErrorEventArgs(ex));
			}
			catch (Exception)
			{
				// we do not want to raise on consumer(s) event handler
			}
		}

		internal static void ReconfigurePublisher(ClientConfig clientConfig)
		{
			lock (Locker)
			{
				ClientConfig config = clientConfig;
				var oldPool = publisherPool;
				// The new pool is published before the old one is flushed and disposed, so readers
				// during the switch get the new pool.
				publisherPool = new StatsDMetricsPublisherPool(config, MetricsPublisherFactory.GetNew);
				oldPool?.Dispose();
			}
		}
	}
}
