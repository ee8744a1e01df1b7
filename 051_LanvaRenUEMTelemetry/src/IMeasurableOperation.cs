/*
 * Lets an operation expose the metric that measures it.
 */
namespace LanvaRen.UEM.Telemetry
{
    public interface IMeasurableOperation
    {
        IOperationMetric GetOperationMetric();
    }
}
