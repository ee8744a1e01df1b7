/*
 * Outcome of one sensor step: its execution status and a free-text reason.
 */
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;

namespace EvviNo.Hub.DeviceManagementResources.Entities
{
    public class SensorStepResult
    {
        public ExecutionStatus Status { get; set; }
        public string Reason { get; set; }
    }
}
