/*
 * Enumerates profile targets: Agent, NativeClient, or Both.
 */
namespace LanvaRen.UEM.DesiredStateManagement.Services.Entitlements.Entities
{
    public enum ProfileTarget
    {
        Agent,
        NativeClient,
        Both
    }
}
