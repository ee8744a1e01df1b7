#pragma warning disable CS1591
namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    public enum WorkflowType
    {
        // Always put default one on top.
        Default = 0,
        // All script base unique workflow.
        Scripts = 1,
        // Device Trust based unique workflow
        DeviceTrust = 2
    }
}
