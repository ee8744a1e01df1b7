/*
 * Turns metric calls into StatsD lines and hands them to a buffered writer that sends over UDP.
 * Each record call applies sampling, prefixes the name with the global prefix and puts global tags
 * ahead of the call's tags. It then formats the line through ProtocolHelper and buffers it. Timers
 * and operation metrics are created with this publisher as their sink, so their results come back
 * through RecordElapsedTime and IncrementCounter.
 */
using LanvaRen.UEM.Telemetry.Core;

namespace LanvaRen.UEM.Telemetry.StatsD
{
	public sealed class MetricsPublisher : IMetricsPublisher, IFlushable
	{
		private readonly ClientConfig config;
		private readonly IBufferedMetricWriter bufferedWriter;

		internal MetricsPublisher(ClientConfig clientConfig, IBufferedMetricWriter bufferedMetricsWriter)
		{
			// Without a config, the file or default config is used. Without a writer, a
			// BufferedMetricWriter is built over a UDP client for the config's host, port and
			// packet size.
			this.config = clientConfig ?? ClientConfig.GetFromConfigurationFileOrDefault();
			this.bufferedWriter = bufferedMetricsWriter
			?? new BufferedMetricWriter(this.config, new UdpMetricsCollectorClient(this.config.HostName, this.config.Port, this.config.MaxPacketSize));
		}

		internal MetricsPublisher(ClientConfig clientConfig)
			: this(clientConfig, null)
		{
		}

		public void IncrementCounter(string name, long value = 1, double sampleRate = 1, string tags = null)
		{
			// A rate of 1 or more bypasses the sampler and always sends. A lower rate sends only
			// when MetricSampler.Sample returns true.
			if (sampleRate < 1 && !MetricSampler.Sample(sampleRate))
			{
				return;
			}

			var formattedName = this.FormatMetricName(name);
			var formattedTags = this.FormatMetricTags(tags);
			var dataToSend = ProtocolHelper.BuildMetricData(formattedName, value, MetricType.Counter, sampleRate, formattedTags, this.config.TagSupport, true);

			this.bufferedWriter.AddToBuffer(dataToSend);
		}

		public void DecrementCounter(string name, long value = 1, double sampleRate = 1, string tags = null)
		{
			// Decrementing by 3 sends a counter change of -3.
			this.IncrementCounter(name, -value, sampleRate, tags);
		}

		public void RecordGauge(string name, double value, double sampleRate = 1, string tags = null)
		{
			if (sampleRate < 1 && !MetricSampler.Sample(sampleRate))
			{
				return;
			}

			var formattedName = this.FormatMetricName(name);
			var formattedTags = this.FormatMetricTags(tags);

			var dataToSend = ProtocolHelper.BuildMetricData(formattedName, value, MetricType.Gauge, sampleRate, formattedTags, this.config.TagSupport, false);
			this.bufferedWriter.AddToBuffer(dataToSend);
		}

		public void RecordElapsedTime(string name, long milliseconds, double sampleRate = 1, string tags = null)
		{
			if (sampleRate < 1 && !MetricSampler.Sample(sampleRate))
			{
				return;
			}

			var formattedName = this.FormatMetricName(name);
			var formattedTags = this.FormatMetricTags(tags);

			var dataToSend = ProtocolHelper.BuildMetricData(formattedName, milliseconds, MetricType.Timer, sampleRate, formattedTags, this.config.TagSupport, false);
			this.bufferedWriter.AddToBuffer(dataToSend);
		}

		public ITimerMetric StartNewTimer(string name, double sampleRate = 1, string tags = null)
		{
			var timer = new TimerMetric(this, name, sampleRate, tags);
			// The timer is already running when it is returned.
			timer.Start();
			return timer;
		}

		public IOperationMetric CreateNewOperationMetric(string name, double sampleRate = 1, string tags = null)
		{
			return new OperationMetric(this, name, sampleRate, tags);
		}

		public void UpdateGuage(string name, double value, double sampleRate = 1, string tags = null)
		{
			// A zero value is dropped before sampling, so this path never sends one.
			if (value == 0 || (sampleRate < 1 && !MetricSampler.Sample(sampleRate)))
			{
				return;
			}

			var formattedName = this.FormatMetricName(name);
			var formattedTags = this.FormatMetricTags(tags);

			var dataToSend = ProtocolHelper.BuildMetricData(formattedName, value, MetricType.Gauge, sampleRate, formattedTags, this.config.TagSupport, true);
			this.bufferedWriter.AddToBuffer(dataToSend);
		}

		void IFlushable.Flush()
		{
			this.bufferedWriter.Flush();
		}

		private string FormatMetricName(string name)
		{
			// With the prefix "app", "login.count" becomes "app.login.count".
			return string.IsNullOrEmpty(this.config.GlobalPrefix) ? name : $"{this.config.GlobalPrefix}.{name}";
		}

		private string FormatMetricTags(string tags)
		{
			if (!string.IsNullOrEmpty(tags))
			{
				// Global tags come first, so global "env:prod" and call tags "op:x" give
				// "env:prod,op:x". When both are empty, null is passed on.
				return string.IsNullOrEmpty(this.config.GlobalTags) ? tags : $"{this.config.GlobalTags},{tags}";
			}
			else
			{
				return string.IsNullOrEmpty(this.config.GlobalTags) ? null : this.config.GlobalTags;
			}
		}
	}
}
