/*
 * Declares resolution of a target string for an entitlement of a given resource type, or for a
 * sub-resource.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Entitlements
{
    public interface ITargetResolver
    {
        string ResolveTargetForResource(Entitlement entitlement, ResourceType type);
        string ResolveTargetForSubResource(SubResource subResource);
    }
}
