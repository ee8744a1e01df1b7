/*
 * Values step by four: queued 0, failed 4, success 8, suspended 12.
 */
namespace EvviNo.Hub.DeviceManagementResources.Apps;

/// <summary>
/// Hub Status Reason (only the high order byte, lower status reason)
/// </summary>
public enum AppDeploymentStatusReason
{
    Queued = 0,
    Failed = 4,
    Success = 8,
    Suspended = 12
}
