/*
 * Three outcomes with implicit values 0, 1 and 2; Success is the default.
 */
namespace EvviNo.Hub.DeviceManagementResources.Apps.Entities;

public enum ApplicationQueueStatus
{
    Success,
    Failed,
    Blocked
}
