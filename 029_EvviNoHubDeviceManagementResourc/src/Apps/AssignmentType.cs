/*
 * Tells InstallApplicationAsync how a batch of installs was assigned.
 */
namespace EvviNo.Hub.DeviceManagementResources.Apps;

public enum AssignmentType
{
    Default = 0,
    WorkFlowAssigned = 1,
    Both = 2,
    WorkflowDeleted = 3
}
