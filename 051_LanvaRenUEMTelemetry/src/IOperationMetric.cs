/*
 * Metric for an operation that is started and later completed as a success or failure.
 */
namespace LanvaRen.UEM.Telemetry
{
    public interface IOperationMetric : IBaseMetric
    {
        bool IsStarted { get; }

        void Start();

        void Complete(bool successful, string additionalTags = null);
    }
}
