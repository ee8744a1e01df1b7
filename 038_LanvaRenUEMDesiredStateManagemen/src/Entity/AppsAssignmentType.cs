/*
 * App assignment source codes 0 to 3; an unset value reads as Default.
 */
#pragma warning disable CS1591

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    public enum AppsAssignmentType
    {
        Default = 0,
        WorkFlowAssigned = 1,
        Both = 2,
        WorkflowDeleted = 3
    }
}
