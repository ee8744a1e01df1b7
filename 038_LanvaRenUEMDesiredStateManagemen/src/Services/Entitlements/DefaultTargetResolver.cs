/*
 * Fallback target resolver with no routing rules: both methods ignore their arguments and return
 * an empty string rather than throwing.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Entitlements
{
    public class DefaultTargetResolver : ITargetResolver
    {
        public string ResolveTargetForResource(Entity.Entitlement entitlement, ResourceType type)
        {
            return string.Empty;
        }

        public string ResolveTargetForSubResource(Entity.SubResource subResource)
        {
            return string.Empty;
        }
    }
}
