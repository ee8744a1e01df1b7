/*
 * Whether a deployment runs automatically or only on demand.
 */
namespace EvviNo.Hub.Win32Agent.Workflow.Entities
{
    public enum DeploymentMode
    {
        Auto,
        OnDemand
    }
}
