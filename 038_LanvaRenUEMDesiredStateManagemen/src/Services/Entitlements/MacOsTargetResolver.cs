/*
 * Maps macOS entitlements and sub-resources to the client package that must handle them: the
 * agent, the native client or the declarative native client. Resources and sub-resources use
 * separate switches that cover different types. Any type without a case throws
 * NotImplementedException.
 */
using System;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Services.Entitlements.Entities;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Entitlements
{
    public class MacOsTargetResolver : ITargetResolver
    {
        private const string TARGET_RESOLVER_NOT_DEFINED_FOR_PLATFORM = "Target Resolver not defined for the platform.";
        private const string MACOS_AGENT_PACKAGE_ID = "com.lanvaren.mac.agent";
        private const string MACOS_NATIVE_CLIENT_PACKAGE_ID = "com.lanvaren.mac.native";
        private const string DECLARATIVE_TARGET_NATIVE_CLIENT = "com.lanvaren.mac.native.declarative";
        public string ResolveTargetForResource(Entity.Entitlement entitlement, ResourceType type)
        {
            return ResolveTarget(entitlement, type);
        }

        public string ResolveTargetForSubResource(SubResource subResource)
        {
            // Only workflows, provisioning products and profiles are handled for sub-resources;
            // apps, OS updates and assets reach the throw below.
            switch (subResource.ResourceType)
            {
                case ResourceType.WORKFLOWS:
                case ResourceType.PROVISIONING_PRODUCT:
                    return MACOS_AGENT_PACKAGE_ID;
                case ResourceType.PROFILES:
                    // A missing "target" property makes this parse an empty string, which fails
                    // and leaves target at ProfileTarget's default; only a value naming
                    // NativeClient selects the native client.
                    Enum.TryParse(subResource.Properties.TryGetValue("target", out string profileTarget) ?
                        profileTarget : string.Empty, out ProfileTarget target);
                    Enum.TryParse(subResource.Properties.TryGetValue("context", out string profileContextType) ?
                        profileContextType : string.Empty, out ProfileContextType contextType);
                    if (target == ProfileTarget.NativeClient)
                    {
                        return MACOS_NATIVE_CLIENT_PACKAGE_ID;
                    }
                    return MACOS_AGENT_PACKAGE_ID;
            }
            throw new NotImplementedException(TARGET_RESOLVER_NOT_DEFINED_FOR_PLATFORM);
        }

        private string ResolveTarget(Entity.Entitlement entitlement, ResourceType type)
        {
            switch (type)
            {
                case ResourceType.APPS:
                    // Apps go to the agent only when the application entitlement's Target matches
                    // the agent package ID ignoring case, e.g. "COM.LANVAREN.MAC.AGENT". An empty
                    // Target or a non-application entitlement falls through to the native client.
                    if (!string.IsNullOrEmpty((entitlement as ApplicationEntitlement)?.Target) &&
                        (entitlement as ApplicationEntitlement).Target.Equals(MACOS_AGENT_PACKAGE_ID, StringComparison.OrdinalIgnoreCase))
                    {
                        return MACOS_AGENT_PACKAGE_ID;
                    }
                    return MACOS_NATIVE_CLIENT_PACKAGE_ID;
                case ResourceType.WORKFLOWS:
                case ResourceType.PROVISIONING_PRODUCT:
                    return MACOS_AGENT_PACKAGE_ID;
                case ResourceType.PROFILES:
                    // If the entitlement is not a ProfileEntitlement, a null string is parsed,
                    // parsing fails and profileTarget keeps the enum's default value.
                    Enum.TryParse((entitlement as ProfileEntitlement)?.Target.ToString(), out ProfileTarget profileTarget);
                    if (profileTarget == ProfileTarget.NativeClient)
                    {
                        return MACOS_NATIVE_CLIENT_PACKAGE_ID;
                    }
                    return MACOS_AGENT_PACKAGE_ID;
                // OS updates and assets are the only types routed to the declarative target.
                case Entity.ResourceType.OSUPDATE:
                case Entity.ResourceType.ASSET:
                    return DECLARATIVE_TARGET_NATIVE_CLIENT;
            }
            throw new NotImplementedException(TARGET_RESOLVER_NOT_DEFINED_FOR_PLATFORM);
        }
    }
}
