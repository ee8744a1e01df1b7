/*
 * Timer metric that does nothing, handed out as one shared instance. Start, Stop, Restart and
 * Dispose have no effect, and tag calls return the singleton so chained calls keep working.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.Telemetry.Core
{
    [ExcludeFromCodeCoverage]
    internal sealed class NullTimerMetric : ITimerMetric
    {
        private NullTimerMetric()
        {
        }

        public static NullTimerMetric Instance { get; } = new NullTimerMetric();

        public string Name { get; set; }

        public string Tags => string.Empty;

        public double SampleRate => 0.0;

        public void Start()
        {
        }

        public void Restart()
        {
        }

        public void Stop()
        {
        }

        public void Dispose()
        {
        }

        public IBaseMetric AddTag(string tagName, string value)
        {
            // Returns the singleton rather than a tagged copy, so added tags are dropped.
            return NullTimerMetric.Instance;
        }

        public IBaseMetric AddTags(IDictionary<string, string> tags)
        {
            return NullTimerMetric.Instance;
        }
    }
}
