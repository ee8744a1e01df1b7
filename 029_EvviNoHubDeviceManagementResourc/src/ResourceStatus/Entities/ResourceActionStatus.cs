/*
 * Status of a resource action as reported in a version-one resource status. UNKNOWN marks an
 * entry written before the action was queued; such entries are not sent.
 */
namespace EvviNo.Hub.DeviceManagementResources.ResourceStatus.Entities
{
    public enum ResourceActionStatus
    {
        UNKNOWN = 0,
        COMPLETED,
        FAILED
    }
}
