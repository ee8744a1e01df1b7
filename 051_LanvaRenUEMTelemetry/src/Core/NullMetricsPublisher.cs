/*
 * Publisher used when metrics are switched off. Every recording call does nothing, and the factory
 * methods hand back shared no-op timer and operation metrics, so callers need no null checks.
 * Flush is also a no-op, so flushing this publisher is harmless.
 */
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.Telemetry.Core
{
    internal sealed class NullMetricsPublisher : IMetricsPublisher, IFlushable
    {
        private NullMetricsPublisher()
        {
        }

        /// <summary>
        /// Only instance, since the constructor is private; the publisher holds no state, so
        /// sharing it is harmless.
        /// </summary>
        public static NullMetricsPublisher Instance { get; } = new NullMetricsPublisher();

        public void DecrementCounter(string name, long value = 1, double sampleRate = 1, string tags = null)
        {
        }

        public void IncrementCounter(string name, long value = 1, double sampleRate = 1, string tags = null)
        {
        }

        public void RecordElapsedTime(string name, long milliseconds, double sampleRate = 1, string tags = null)
        {
        }

        public void RecordGauge(string name, double value, double sampleRate = 1, string tags = null)
        {
        }

        public ITimerMetric StartNewTimer(string name, double sampleRate = 1, string tags = null)
        {
            // Every caller gets the same timer object, so nothing is allocated per timing.
            return NullTimerMetric.Instance;
        }

        public IOperationMetric CreateNewOperationMetric(string name, double sampleRate = 1, string tags = null)
        {
            return NullOperationMetric.Instance;
        }

        /// <summary>
        /// Explicit implementation, so Flush is reachable only through IFlushable.
        /// </summary>
        void IFlushable.Flush()
        {
        }

        public void UpdateGuage(string name, double value, double sampleRate = 1, string tags = null)
        {
        }
    }
}
