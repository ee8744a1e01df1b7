/*
 * Times an interval with a Stopwatch and reports the elapsed milliseconds to its publisher when
 * stopped, or when disposed while running. Reporting errors go to TelemetryBuilder.OnError instead
 * of to the caller.
 */
using System;
using System.Diagnostics;
using LanvaRen.UEM.Telemetry.StatsD;

namespace LanvaRen.UEM.Telemetry
{
	public sealed class TimerMetric : BaseMetric, ITimerMetric
	{
		private readonly IMetricsPublisher metricsPublisher;
		private readonly Stopwatch stopWatch = new Stopwatch();
		private bool disposed;

		internal TimerMetric(IMetricsPublisher metricsPublisher, string name, double sampleRate = 1, string tags = null)
			: base(name, sampleRate)
		{
			this.metricsPublisher = metricsPublisher;
			// The call's tag string is parsed into the base tag set, which later AddTag calls
			// extend.
			this.AddTags(ProtocolHelper.TagsStringToDictionary(tags));
		}

		public override double Value
		{
			get { return this.stopWatch.ElapsedMilliseconds; }
		}

		public override MetricType MetricType
		{
			get { return MetricType.Timer; }
		}

		public void Start()
		{
			this.stopWatch.Start();
		}

		public void Restart()
		{
			this.stopWatch.Restart();
		}

		public void Stop()
		{
			this.stopWatch.Stop();
			try
			{
				this.metricsPublisher.RecordElapsedTime(this.Name, this.stopWatch.ElapsedMilliseconds, this.SampleRate, this.Tags);
			}
			catch (Exception ex)
			{
				TelemetryBuilder.ReportError(this, ex);
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
		}

		private void Dispose(bool disposing)
		{
			if (this.disposed)
			{
				return;
			}

			// Only a running timer is stopped and reported, so disposing after Stop does not
			// record twice. Only the first Dispose does anything.
			if (disposing && this.stopWatch.IsRunning)
			{
				this.Stop();
			}

			this.disposed = true;
		}
	}
}
