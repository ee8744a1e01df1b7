/*
 * Measures one operation as three series derived from its base name: latency, count and failure
 * count. The publisher starts the latency timer at construction. Complete stops it, records the
 * latency, bumps the count and, on failure, the failure count; only the first Complete call has
 * any effect. Tags live on the timer and are shared by all three series.
 */
using System.Collections.Generic;
using System.Threading;

namespace LanvaRen.UEM.Telemetry
{
	public sealed class OperationMetric : IOperationMetric
	{
		internal const string ExecutionContextStateKey = "860F2BC2-5714-4FE5-A161-EA203F853699";
		private readonly IMetricsPublisher publisher;
		private readonly ITimerMetric operationTimer;
		private int isCompleted;
		private string name;
		private string latencyMeasurementName;
		private string countMeasurementName;
		private string failureCountMeasurementName;

		internal OperationMetric(IMetricsPublisher publisher, string name, double sampleRate = 1, string tags = null)
		{
			// Name is set before the timer exists, so the setter fills only the derived names and
			// skips the timer rename. For "login" these are "login.latency-milliseconds",
			// "login.count" and "login.failure-count", and the timer below is created with the
			// latency name.
			this.Name = name;
			this.SampleRate = sampleRate;
			this.publisher = publisher;
			this.operationTimer = this.publisher.StartNewTimer(this.latencyMeasurementName, sampleRate, tags);
		}

		public string Name
		{
			get { return this.name; }

			set
			{
				this.name = value;
				this.latencyMeasurementName = value + ".latency-milliseconds";
				this.countMeasurementName = value + ".count";
				this.failureCountMeasurementName = value + ".failure-count";

				if (this.operationTimer != null)
				{
					this.operationTimer.Name = this.latencyMeasurementName;
				}
			}
		}

		public double SampleRate { get; private set; }

		public string Tags
		{
			get { return this.operationTimer.Tags; }
		}

		public bool IsStarted { get; private set; }

		public IBaseMetric AddTag(string tagName, string value)
		{
			return this.operationTimer.AddTag(tagName, value);
		}

		public IBaseMetric AddTags(IDictionary<string, string> tags)
		{
			return this.operationTimer.AddTags(tags);
		}

		public void Start()
		{
			// Restart zeroes the elapsed time, so latency counts from this call instead of from
			// construction.
			this.operationTimer.Restart();
			this.IsStarted = true;
		}

		public void Complete(bool successful, string additionalTags = null)
		{
			// The atomic swap from 0 to 1 lets exactly one caller, even across threads, publish
			// the results.
			if (Interlocked.Exchange(ref this.isCompleted, 1) != 0)
			{
				return;
			}

			var tags = CombineTags(this.operationTimer.Tags, additionalTags);
			// Disposing a running timer stops it and records latency with the timer's own tags,
			// without the additional ones.
			this.operationTimer.Dispose();
			// On success the count carries the combined tags. On failure it carries the timer tags
			// alone, while the failure count gets the combined set. For example, timer tags
			// "env:prod" with additional "reason:timeout" give the failure count
			// "env:prod,reason:timeout".
			this.publisher.IncrementCounter(this.countMeasurementName, 1, this.SampleRate, successful ? tags : this.operationTimer.Tags);
			if (successful)
			{
				return;
			}

			this.publisher.IncrementCounter(this.failureCountMeasurementName, 1, this.SampleRate, tags);
		}

		private static string CombineTags(string tags, string additionalTags)
		{
			// With blank timer tags, the additional tags are returned as they are, which may be
			// null.
			if (string.IsNullOrWhiteSpace(tags))
			{
				return additionalTags;
			}

			if (!string.IsNullOrWhiteSpace(additionalTags))
			{
				return tags + "," + additionalTags;
			}

			return tags;
		}
	}
}
