/*
 * Base for metrics that carry a name, a sample rate and a tag set. Subclasses supply the metric
 * type and value, and the tag set is rendered to a protocol string each time Tags is read.
 */
using System;
using System.Collections.Generic;
using LanvaRen.UEM.Telemetry.StatsD;

namespace LanvaRen.UEM.Telemetry
{
	public abstract class BaseMetric : IBaseMetric
	{
		private readonly IDictionary<string, string> tags = new Dictionary<string, string>();

		protected BaseMetric()
		{
		}

		protected BaseMetric(string name, double sampleRate = 1)
		{
			// The rate must lie in [0, 1], so values such as 1.5 or -0.1 raise
			// ArgumentOutOfRangeException.
			if (sampleRate < 0 || sampleRate > 1)
			{
				throw new ArgumentOutOfRangeException(nameof(sampleRate));
			}

			this.Name = name;
			this.SampleRate = sampleRate;
		}

		public string Name { get; set; }

		public double SampleRate { get; }

		public string Tags
		{
			get { return ProtocolHelper.TagsDictionaryToString(this.tags); }
		}

		public IBaseMetric AddTag(string tagName, string value)
		{
			// A tag name that is already present keeps its first value, and the new value is
			// dropped.
			this.tags.TryAdd(tagName, value);
			return this;
		}

		public IBaseMetric AddTags(IDictionary<string, string> tags)
		{
			if (tags == null)
			{
				return this;
			}

			foreach (var tag in tags)
			{
				this.AddTag(tag.Key, tag.Value);
			}

			return this;
		}

		public abstract MetricType MetricType { get; }

		public abstract double Value { get; }
	}
}
