/*
 * Shared shape of named, sampled metrics whose tag methods return a metric so calls can be
 * chained.
 */
using System.Collections.Generic;

namespace LanvaRen.UEM.Telemetry
{
    public interface IBaseMetric
    {
        string Name { get; set; }

        double SampleRate { get; }

        string Tags { get; }

        IBaseMetric AddTag(string tagName, string value);

        IBaseMetric AddTags(IDictionary<string, string> tags);
    }
}
