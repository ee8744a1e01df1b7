/*
 * Resolves Windows Mobile targets: profiles and provisioning products go to the Windows Mobile
 * agent package, and every other resource type and every sub-resource throws
 * NotImplementedException.
 */
using System;
using LanvaRen.UEM.DesiredStateManagement.Entity;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Entitlements
{
    public class WinMoTargetResolver : ITargetResolver
    {
        private const string TargetResolverNotDefinedForPlatform = "Target Resolver not defined for the platform.";
        private const string WinMoAgentPackageId = "com.lanvaren.winmoagent";

        public string ResolveTargetForResource(Entity.Entitlement entitlement, ResourceType type)
        {
            switch (type)
            {
                case ResourceType.PROFILES:
                case ResourceType.PROVISIONING_PRODUCT:
                    return WinMoAgentPackageId;
            }

            throw new NotImplementedException(TargetResolverNotDefinedForPlatform);
        }

        public string ResolveTargetForSubResource(SubResource subResource)
        {
            _ = subResource.ResourceType;
            // Sub-resources have no mapping on this platform, so every call throws regardless of
            // the sub-resource's type.
            throw new NotImplementedException(TargetResolverNotDefinedForPlatform);

        }
    }
}
