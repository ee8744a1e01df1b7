/*
 * Enumerates three Windows app command targets, implicitly numbered zero through two.
 */
namespace LanvaRen.UEM.DesiredStateManagement.Services.Entitlements.Entities
{
    public enum WindowsAppsCommandTargets
    {
        OmaDm,
        SoftwareDistribution,
        AppStack
    }
}
