/*
 * Pairs a sensor attribute result with the execution status type from the provision-job conditions
 * namespace.
 */
namespace VELVEREN.Win32.Agent.Entity.DeviceSensors
{
    public class SensorExecutionResponse
    {
        public SensorAttribute SensorAttribute { get; set; }
        public VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions.ExecutionStatus ExecutionStatus { get; set; }
    }
}
