/*
 * Chooses which metadata provider is created: entitlement or current state.
 */
namespace EvviNo.Hub.Win32Agent.Workflow.Entities
{
    public enum MetadataProviderType
    {
        Entitlement,
        CurrentState
    }
}
