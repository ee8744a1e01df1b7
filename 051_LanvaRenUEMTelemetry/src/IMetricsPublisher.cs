/*
 * Front for recording counters, gauges and timings, each with a sample rate from 0 to 1 and an
 * optional tag string. It also creates timer and operation metrics that callers drive themselves.
 * NullMetricsPublisher implements every member as a no-op.
 */
namespace LanvaRen.UEM.Telemetry
{
    public interface IMetricsPublisher
    {
        void IncrementCounter(string name, long value = 1, double sampleRate = 1.0, string tags = null);

        void DecrementCounter(string name, long value = 1, double sampleRate = 1.0, string tags = null);

        void RecordGauge(string name, double value, double sampleRate = 1.0, string tags = null);

        void RecordElapsedTime(string name, long milliseconds, double sampleRate = 1.0, string tags = null);

        ITimerMetric StartNewTimer(string name, double sampleRate = 1.0, string tags = null);

        IOperationMetric CreateNewOperationMetric(string name, double sampleRate = 1.0, string tags = null);

        void UpdateGuage(string name, double value, double sampleRate = 1.0, string tags = null);
    }
}
