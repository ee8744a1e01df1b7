/*
 * Workflow progress on a device: Unknown is 0, and the others count up to CompletedWithException
 * at 7.
 */
#pragma warning disable CS1591
namespace LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState
{
    public enum WorkflowDeviceStatus
    {
        Unknown=0,
        ConditionNotMet,
        NotEvaluated,
        InProgress,
        Completed,
        Failed,
        Blocked,
        CompletedWithException
    }
}
