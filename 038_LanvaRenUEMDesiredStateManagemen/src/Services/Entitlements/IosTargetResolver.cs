/*
 * Resolves every iOS resource and sub-resource to the fixed target "Any", ignoring the
 * entitlement, the resource type and the sub-resource entirely.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Entitlements
{
    public class IosTargetResolver : ITargetResolver
    {
        private const string DefaultIosTarget = "Any";
     
        public string ResolveTargetForResource(Entity.Entitlement entitlement, ResourceType type)
        {
            return DefaultIosTarget;
        }

        public string ResolveTargetForSubResource(SubResource subResource)
        {
            return DefaultIosTarget;
        }
    }
}
