/*
 * Maps Windows RT entitlements and sub-resources to one of three packages: the software
 * distribution client, the device management package or the protection agent. Resources are chosen
 * by type and, for apps and profiles, by the entitlement's target. Sub-resources are chosen from
 * string properties parsed into enums. Types without a case throw NotImplementedException.
 */
using System;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Services.Entitlements.Entities;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Entitlements
{
    public class WinRtTargetResolver : ITargetResolver
    {
        private const string TARGET_RESOLVER_NOT_DEFINED_FOR_PLATFORM = "Target Resolver not defined for the platform.";
        private const string WINDOWS_SFD_CLIENT = "com.lanvaren.appdeployment";
        private const string WINRT_DM_PACKAGE_ID = "com.lanvaren.winrtdm";
        private const string WINDOWS_PROTECTION_AGENT = "com.lanvaren.windowsprotectionagent";

        public string ResolveTargetForResource(Entity.Entitlement entitlement, ResourceType type)
        {
            switch (type)
            {
                // Workflows, time windows, provisioning products and baselines always go to the
                // protection agent, whatever the entitlement holds.
                case ResourceType.WORKFLOWS:
                case ResourceType.TIME_WINDOW:
                case ResourceType.PROVISIONING_PRODUCT:
                case ResourceType.BASELINE:
                    return WINDOWS_PROTECTION_AGENT;
                case ResourceType.APPS:
                    // For apps the entitlement must be an ApplicationEntitlement. Only a Target
                    // exactly equal, case included, to the software distribution client ID selects
                    // that client; anything else goes to the device management package.
                    if (!string.IsNullOrWhiteSpace((entitlement as ApplicationEntitlement).Target)
                        && (entitlement as ApplicationEntitlement).Target == WINDOWS_SFD_CLIENT)
                    {
                        return WINDOWS_SFD_CLIENT;
                    }
                    return WINRT_DM_PACKAGE_ID;
                case ResourceType.PROFILES:
                    // A null profile target fails to parse and leaves ProfileTarget's default;
                    // only NativeClient sends the profile to device management.
                    Enum.TryParse((entitlement as ProfileEntitlement).Target?.ToString(), out ProfileTarget profileTarget);
                    if (profileTarget == ProfileTarget.NativeClient)
                    {
                        return WINRT_DM_PACKAGE_ID;
                    }
                    return WINDOWS_PROTECTION_AGENT;
                case ResourceType.DOMAIN_JOIN_CONFIG:
                    return WINRT_DM_PACKAGE_ID;
                case ResourceType.TARGETED_SYSTEM_UPDATE:
                    return WINDOWS_SFD_CLIENT;
            }

            throw new NotImplementedException(TARGET_RESOLVER_NOT_DEFINED_FOR_PLATFORM);
        }

        public string ResolveTargetForSubResource(SubResource subResource)
        {
            switch (subResource.ResourceType)
            {
                case ResourceType.APPS:
                    // The "app_target_identifier" property is parsed case-sensitively. When it is
                    // absent or not a WindowsAppsCommandTargets name, the value stays at the
                    // enum's default, and only SoftwareDistribution picks the software
                    // distribution client.
                    Enum.TryParse(subResource.Properties.TryGetValue("app_target_identifier", out string appTarget) ?
                        appTarget : string.Empty, out WindowsAppsCommandTargets windowsAppsCommandTargets);
                    if (windowsAppsCommandTargets == WindowsAppsCommandTargets.SoftwareDistribution)
                    {
                        return WINDOWS_SFD_CLIENT;
                    }

                    return WINRT_DM_PACKAGE_ID;
                case ResourceType.PROFILES:
                    // Profile sub-resources follow the same rule as profile resources:
                    // NativeClient gives device management, and anything else gives the protection
                    // agent.
                    Enum.TryParse(subResource.Properties.TryGetValue("target", out string profileTarget) ? 
                        profileTarget : string.Empty, out ProfileTarget target);
                    if (target == ProfileTarget.NativeClient)
                    {
                        return WINRT_DM_PACKAGE_ID;
                    }
                    return WINDOWS_PROTECTION_AGENT;
            }

            throw new NotImplementedException(TARGET_RESOLVER_NOT_DEFINED_FOR_PLATFORM);
        }
    }
}
