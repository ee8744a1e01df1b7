/*
 * Picks which on-device package or packages should receive an Android entitlement, returning one
 * package id or a comma-joined pair. Workflows, provisioning products and update policies always
 * go to the agent package. Apps and profiles are routed by their source type or profile target,
 * read from a typed entitlement or from a sub-resource's string properties. Both entry points
 * share the same two private helpers, and app routing also depends on the enrollment type set on
 * the instance beforehand.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Services.Entitlements.Entities;
using System;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Entitlements
{
    public class AndroidTargetResolver : ITargetResolver
    {
        private const string TargetResolverNotDefinedForPlatform = "Target Resolver not defined for the platform.";
        private const string AndroidAgentPackageId = "com.lanvaren.androidagent";
        private const string AmapiPackageId = "com.lanvaren.amapi";
        /// <summary>
        /// Must be set before resolving apps; while it is null or any value other than
        /// ANDROID_MANAGEMENT_API, every app resolves to the agent package.
        /// </summary>
        public AndroidDeviceEnrollmentType? AndroidDeviceEnrollmentType { get; set; }

        public string ResolveTargetForResource(Entitlement entitlement, ResourceType type)
        {
            switch (type)
            {
                case ResourceType.WORKFLOWS:
                case ResourceType.PROVISIONING_PRODUCT:
                case ResourceType.UPDATE_POLICY:
                    return AndroidAgentPackageId;
                case ResourceType.APPS:
                    ApplicationEntitlement applicationEntitlement = entitlement as ApplicationEntitlement;
                    return ResolveAppTarget(applicationEntitlement.ApplicationSourceType);
                case ResourceType.PROFILES:
                    ProfileEntitlement profileEntitlement = entitlement as ProfileEntitlement;
                    return ResolveProfileTarget(profileEntitlement.Target);
                default:
                    throw new NotImplementedException(TargetResolverNotDefinedForPlatform);
            }
        }

        public string ResolveTargetForSubResource(SubResource subResource)
        {
            switch (subResource.ResourceType)
            {
                case ResourceType.APPS:
                    // A missing key becomes an empty string, which matches no source type, so the
                    // app goes to the agent package.
                    string appSourceType = subResource.Properties.TryGetValue("application_source_type", out var sourceType) ? sourceType : string.Empty;
                    return ResolveAppTarget(appSourceType);
                case ResourceType.PROFILES:
                    // A missing key becomes an empty string, which fails to parse as a profile
                    // target.
                    string target = subResource.Properties.TryGetValue("target", out var profileTarget) ? profileTarget : string.Empty;
                    return ResolveProfileTarget(target);
                default:
                    throw new NotImplementedException(TargetResolverNotDefinedForPlatform);
            }
        }

        private string ResolveProfileTarget(string profileTargetValue)
        {
            // The return value is ignored: a failed parse, which is case-sensitive, leaves the
            // enum's zero value, and that value is switched on like any other. For example, "Both"
            // yields "com.lanvaren.androidagent,com.lanvaren.amapi".
            Enum.TryParse(profileTargetValue, out ProfileTarget profileTarget);
            switch (profileTarget)
            {
                case ProfileTarget.NativeClient:
                    return AmapiPackageId;
                case ProfileTarget.Both:
                    return string.Concat(AndroidAgentPackageId, ",", AmapiPackageId);
                default:
                    return AndroidAgentPackageId;
            }
        }

        private string ResolveAppTarget(string appSourceType)
        {
            // Matching ignores case, so "external" and "public" both count; only such apps on an
            // ANDROID_MANAGEMENT_API enrollment go to the AMAPI package.
            bool isExternalApp = appSourceType.Equals(ApplicationSourceType.EXTERNAL.ToString(), StringComparison.OrdinalIgnoreCase);
            bool isPublicApp = appSourceType.Equals(ApplicationType.PUBLIC.ToString(), StringComparison.OrdinalIgnoreCase);
            bool isPackageIdAppType = isExternalApp || isPublicApp;

            if (AndroidDeviceEnrollmentType == Entity.AndroidDeviceEnrollmentType.ANDROID_MANAGEMENT_API && isPackageIdAppType)
            {
                return AmapiPackageId;
            }

            return AndroidAgentPackageId;
        }
    }
}
