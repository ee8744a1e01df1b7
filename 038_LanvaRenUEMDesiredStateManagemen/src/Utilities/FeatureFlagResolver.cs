/*
 * Maps a device type string and a resource type to the feature flag that gates that combination,
 * using static lookup tables built once when the class loads. Device types that
 * DeviceTypeHelper.IsDynamicPlatform accepts skip the per-device tables: resource and entitlement
 * lookups use a table keyed only by resource type, and admin actions get one fixed flag. Composite
 * keys take the form "DEVICE:RESOURCE", so the device type text must match the table's spelling
 * and case exactly. Unmatched combinations yield FeatureFlag.Unknown or a false Try result. Two
 * helpers read flag states from drift properties, where a flag's enum name is the key and a
 * boolean string is the value.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanvaRen.UEM.DesiredStateManagement.Utilities
{
    /// <summary>
    /// Stateless holder of read-only lookup tables; callers only read from it, so no ordering
    /// between calls is required.
    /// </summary>
    public static class FeatureFlagResolver
    {
        /// <summary>
        /// Returned by TryGetAdminActionFeatureFlagName for every dynamic platform, whatever its
        /// device type string.
        /// </summary>
        private const FeatureFlag AdminActionFeatureFlagForDynamicPlatforms = FeatureFlag.SupportAdminActionsForDynamicPlatformsFeatureFlag;

        /// <summary>
        /// Lookup per device type feature for Admin Actions
        /// </summary>
        private static readonly Dictionary<string, FeatureFlag> AdminActionByDeviceTypeFeatureFlagMapping = new Dictionary<string, FeatureFlag>
        {
            {"APPLE", FeatureFlag.AppleDeclarativeManagementFeatureFlag},
            {"ANDROID", FeatureFlag.AndroidManagementAPIFeatureFlag},
            {"IOT_PRINTER", FeatureFlag.ZebraPrinterMqttManagementFeatureFlag}
        };

        /// <summary>
        /// Lookup per device type feature for ES DRL event consolidation
        /// </summary>
        private static readonly Dictionary<string, FeatureFlag> EsDrlEventConsolidationFeatureFlagByDeviceTypeMapping = new Dictionary<string, FeatureFlag>
        {
            {"ANDROID", FeatureFlag.ESDRLEventConsolidationForMobileFeatureFlag},
            {"APPLE", FeatureFlag.ESDRLEventConsolidationForMobileFeatureFlag},
            {"WINDOWS_MOBILE", FeatureFlag.ESDRLEventConsolidationForMobileFeatureFlag},
            {"APPLE_VISION", FeatureFlag.ESDRLEventConsolidationForMobileFeatureFlag}
        };

        /// <summary>
        /// Lookup per dynamic platform resource types
        /// </summary>
        private static readonly Dictionary<ResourceType, FeatureFlag> DynamicPlatformResourceFeatureFlagNameMapping = new Dictionary<ResourceType, FeatureFlag>
        {
            {ResourceType.PROFILES, FeatureFlag.DynamicPlatformProfileDSMIntegrationFeatureFlag}
        };

        /// <summary>
        /// Feature flag lookup per device type and resource type
        /// </summary>
        private static readonly IReadOnlyDictionary<string, FeatureFlag> FeatureFlagNameByDeviceTypeAndResourceTypeMapping = new Dictionary<string, FeatureFlag>
        {
            {$"{"WIN_RT"}:{ResourceType.WORKFLOWS}", FeatureFlag.DSMFeatureFlag},
            {$"{"WIN_RT"}:{ResourceType.APPS}", FeatureFlag.AppDeliveryAtScaleFeatureFlag},
            {$"{"WIN_RT"}:{ResourceType.PROFILES}", FeatureFlag.ProfileDeliveryAtScaleFeatureFlag},
            {$"{"WIN_RT"}:{ResourceType.TIME_WINDOW}", FeatureFlag.TimeWindowFeatureFlag},
            {$"{"WIN_RT"}:{ResourceType.DOMAIN_JOIN_CONFIG}", FeatureFlag.OfflineDomainJoinEnhancementFeatureFlag},
            {$"{"WIN_RT"}:{ResourceType.TARGETED_SYSTEM_UPDATE}", FeatureFlag.WindowsUpdatesEmergencyPatchFeatureFlag},
            {$"{"WIN_RT"}:{ResourceType.BASELINE}", FeatureFlag.WindowsBaselineDSMFeatureFlag},

            {$"{"APPLE_OS_X"}:{ResourceType.WORKFLOWS}", FeatureFlag.DSMFeatureFlag},
            {$"{"APPLE_OS_X"}:{ResourceType.APPS}", FeatureFlag.MacOsAppDeliveryAtScaleFeatureFlag},
            {$"{"APPLE_OS_X"}:{ResourceType.PROFILES}", FeatureFlag.MacOsProfileDeliveryAtScaleFeatureFlag},
            {$"{"APPLE_OS_X"}:{ResourceType.ASSET}", FeatureFlag.AppleOsXDeclarativeManagementFeatureFlag},
            {$"{"APPLE_OS_X"}:{ResourceType.OSUPDATE}", FeatureFlag.AppleSoftwareUpdateViaDDMFeatureFlag},

            {$"{"ANDROID"}:{ResourceType.APPS}", FeatureFlag.AndroidDSMIntegrationFeatureFlag},
            {$"{"ANDROID"}:{ResourceType.PROFILES}", FeatureFlag.AndroidDSMIntegrationFeatureFlag},
            {$"{"ANDROID"}:{ResourceType.PROVISIONING_PRODUCT}", FeatureFlag.ProductsViaDsmAndEsFeatureFlag},
            {$"{"ANDROID"}:{ResourceType.WORKFLOWS}", FeatureFlag.AndroidDSMIntegrationFeatureFlag},
            {$"{"ANDROID"}:{ResourceType.UPDATE_POLICY}", FeatureFlag.ZebraLifeGuardOTAIntegrationFeatureFlag},

            {$"{"APPLE"}:{ResourceType.APPS}", FeatureFlag.AppleDSMIntegrationFeatureFlag},
            {$"{"APPLE"}:{ResourceType.BOOKS}", FeatureFlag.AppleBookDeliveryAtScaleFeatureFlag},
            {$"{"APPLE"}:{ResourceType.PROFILES}", FeatureFlag.AppleDSMIntegrationFeatureFlag},
            {$"{"APPLE"}:{ResourceType.WORKFLOWS}", FeatureFlag.AppleDSMIntegrationFeatureFlag},
            {$"{"APPLE"}:{ResourceType.ASSET}", FeatureFlag.AssetSupportForConfigurationsFeatureFlag},
            {$"{"APPLE"}:{ResourceType.OSUPDATE}", FeatureFlag.AppleSoftwareUpdateViaDDMFeatureFlag},

            {$"{"APPLE_VISION"}:{ResourceType.PROFILES}", FeatureFlag.AppleVisionProProfilesIntegrationFeatureFlag},
            {$"{"APPLE_VISION"}:{ResourceType.APPS}", FeatureFlag.AppleVisionProEnrollmentFeatureFlag},

            {$"{"LINUX"}:{ResourceType.PROFILES}", FeatureFlag.LinuxProfilesDSMFeatureFlag},
            {$"{"LINUX"}:{ResourceType.WORKFLOWS}", FeatureFlag.LinuxScriptsSupportFeatureFlag},
            {$"{"LINUX"}:{ResourceType.APPS}", FeatureFlag.LinuxAppManagementFeatureFlag},

            {$"{"WINDOWS_MOBILE"}:{ResourceType.PROFILES}", FeatureFlag.WinMoProfilesDSMFeatureFlag},

            {$"{"ZEBRA_PRINTER"}:{ResourceType.PROFILES}", FeatureFlag.PrinterProfilesViaDsmAndEsFeatureFlag},
            {$"{"DATA_MAX_O_NEIL_PRINTER"}:{ResourceType.PROFILES}", FeatureFlag.PrinterProfilesViaDsmAndEsFeatureFlag},
            {$"{"EPSON"}:{ResourceType.PROFILES}", FeatureFlag.PrinterProfilesViaDsmAndEsFeatureFlag},
            {$"{"TOSHIBA_PRINTER"}:{ResourceType.PROFILES}", FeatureFlag.PrinterProfilesViaDsmAndEsFeatureFlag},
            {$"{"AVERY_DENNISON_PRINTER"}:{ResourceType.PROFILES}", FeatureFlag.PrinterProfilesViaDsmAndEsFeatureFlag},
            {$"{"IOT_PRINTER"}:{ResourceType.PROFILES}", FeatureFlag.ZebraPrinterMqttManagementFeatureFlag}
        };

        /// <summary>
        /// Feature flag lookup per device type and resource type
        /// </summary>
        private static readonly IReadOnlyDictionary<string, FeatureFlag> EntitlementFeatureFlagNameByDeviceTypeAndResourceTypeMapping = new Dictionary<string, FeatureFlag>
        {
            {$"{"WIN_RT"}:{ResourceType.APPS}", FeatureFlag.AppDeliveryAtScaleFeatureFlag},
            {$"{"WIN_RT"}:{ResourceType.PROFILES}", FeatureFlag.ProfileDeliveryAtScaleFeatureFlag},
            {$"{"WIN_RT"}:{ResourceType.DOMAIN_JOIN_CONFIG}", FeatureFlag.OfflineDomainJoinEnhancementFeatureFlag},
            {$"{"WIN_RT"}:{ResourceType.TARGETED_SYSTEM_UPDATE}", FeatureFlag.WindowsUpdatesEmergencyPatchFeatureFlag},
            {$"{"WIN_RT"}:{ResourceType.BASELINE}", FeatureFlag.WindowsBaselineDSMFeatureFlag},

            {$"{"APPLE_OS_X"}:{ResourceType.PROFILES}", FeatureFlag.MacOsProfileDeliveryAtScaleFeatureFlag},
            {$"{"APPLE_OS_X"}:{ResourceType.APPS}", FeatureFlag.MacOsAppDeliveryAtScaleFeatureFlag},
            {$"{"APPLE_OS_X"}:{ResourceType.ASSET}", FeatureFlag.AppleOsXDeclarativeManagementFeatureFlag},
            {$"{"APPLE_OS_X"}:{ResourceType.OSUPDATE}", FeatureFlag.AppleSoftwareUpdateViaDDMFeatureFlag},

            {$"{"ANDROID"}:{ResourceType.APPS}", FeatureFlag.AndroidDSMIntegrationFeatureFlag},
            {$"{"ANDROID"}:{ResourceType.PROFILES}", FeatureFlag.AndroidDSMIntegrationFeatureFlag},
            {$"{"ANDROID"}:{ResourceType.PROVISIONING_PRODUCT}", FeatureFlag.ProductsViaDsmAndEsFeatureFlag},
            {$"{"ANDROID"}:{ResourceType.WORKFLOWS}", FeatureFlag.AndroidDSMIntegrationFeatureFlag},
            {$"{"ANDROID"}:{ResourceType.UPDATE_POLICY}", FeatureFlag.ZebraLifeGuardOTAIntegrationFeatureFlag},

            {$"{"APPLE"}:{ResourceType.APPS}", FeatureFlag.AppleDSMIntegrationFeatureFlag},
            {$"{"APPLE"}:{ResourceType.BOOKS}", FeatureFlag.AppleBookDeliveryAtScaleFeatureFlag},
            {$"{"APPLE"}:{ResourceType.PROFILES}", FeatureFlag.AppleDSMIntegrationFeatureFlag},
            {$"{"APPLE"}:{ResourceType.WORKFLOWS}", FeatureFlag.AppleDSMIntegrationFeatureFlag},
            {$"{"APPLE"}:{ResourceType.ASSET}", FeatureFlag.AssetSupportForConfigurationsFeatureFlag},
            {$"{"APPLE"}:{ResourceType.OSUPDATE}", FeatureFlag.AppleSoftwareUpdateViaDDMFeatureFlag},

            {$"{"APPLE_VISION"}:{ResourceType.PROFILES}", FeatureFlag.AppleVisionProProfilesIntegrationFeatureFlag},
            {$"{"APPLE_VISION"}:{ResourceType.APPS}", FeatureFlag.AppleVisionProEnrollmentFeatureFlag},

            {$"{"WINDOWS_MOBILE"}:{ResourceType.PROFILES}", FeatureFlag.WinMoProfilesDSMFeatureFlag},

            {$"{"ZEBRA_PRINTER"}:{ResourceType.PROFILES}", FeatureFlag.PrinterProfilesViaDsmAndEsFeatureFlag},
            {$"{"DATA_MAX_O_NEIL_PRINTER"}:{ResourceType.PROFILES}", FeatureFlag.PrinterProfilesViaDsmAndEsFeatureFlag},
            {$"{"EPSON"}:{ResourceType.PROFILES}", FeatureFlag.PrinterProfilesViaDsmAndEsFeatureFlag},
            {$"{"TOSHIBA_PRINTER"}:{ResourceType.PROFILES}", FeatureFlag.PrinterProfilesViaDsmAndEsFeatureFlag},
            {$"{"AVERY_DENNISON_PRINTER"}:{ResourceType.PROFILES}", FeatureFlag.PrinterProfilesViaDsmAndEsFeatureFlag},

            {$"{"LINUX"}:{ResourceType.PROFILES}", FeatureFlag.LinuxProfilesDSMFeatureFlag},
            {$"{"LINUX"}:{ResourceType.APPS}", FeatureFlag.LinuxAppManagementFeatureFlag},

            {$"{"IOT_PRINTER"}:{ResourceType.PROFILES}", FeatureFlag.ZebraPrinterMqttManagementFeatureFlag}
        };

        /// <summary>
        /// Onboarding feature flag lookup per device type
        /// If a device type is not included, the default onboarding feature flag will be considered disabled
        /// </summary>
        private static readonly IReadOnlyDictionary<string, IReadOnlyDictionary<ResourceType, FeatureFlag>> OnboardingFeatureFlagNameByDeviceTypeAndResourceTypeMapping = new Dictionary<string, IReadOnlyDictionary<ResourceType, FeatureFlag>>
        {
            { "WIN_RT", new Dictionary<ResourceType, FeatureFlag> { {ResourceType.WORKFLOWS, FeatureFlag.WindowsOnboardingEntitlementsInWorkflowsFeatureFlag } } },
            { "APPLE_OS_X", new Dictionary<ResourceType, FeatureFlag> { { ResourceType.WORKFLOWS, FeatureFlag.MacOnboardingEntitlementsInWorkflowsFeatureFlag } } },
            { "APPLE", new Dictionary<ResourceType, FeatureFlag> { { ResourceType.WORKFLOWS, FeatureFlag.IosOnboardingEntitlementsInWorkflowsFeatureFlag } } },
            { "ANDROID", new Dictionary<ResourceType, FeatureFlag> { { ResourceType.WORKFLOWS, FeatureFlag.AndroidOnboardingEntitlementsInWorkflowsFeatureFlag } } }
        };

        /// <summary>
        /// Enum.GetValues returns the constants sorted by underlying value, so the list keeps that
        /// order.
        /// </summary>
        public static List<FeatureFlag> GetAllFeatureFlags()
        {
            // Unknown is left out because the resolvers below return it as the "no flag for this
            // combination" result, not as a real flag.
            return Enum.GetValues(typeof(FeatureFlag)).Cast<FeatureFlag>().Where(v => v != FeatureFlag.Unknown).ToList();
        }

        /// <summary>
        /// Dynamic platforms resolve by resource type alone: PROFILES gives
        /// DynamicPlatformProfileDSMIntegrationFeatureFlag and any other resource gives Unknown.
        /// Other device types go through the composite table; for example, "WIN_RT" with
        /// ResourceType.TIME_WINDOW builds the key "WIN_RT:TIME_WINDOW" and returns
        /// TimeWindowFeatureFlag.
        /// </summary>
        public static FeatureFlag GetResourceFeatureFlagName(ResourceType resourceType, string deviceType)
        {
            if (DeviceTypeHelper.IsDynamicPlatform(deviceType))
            {
                return DynamicPlatformResourceFeatureFlagNameMapping.TryGetValue(resourceType, out var featureFlagName)
                        ? featureFlagName
                        : FeatureFlag.Unknown;
            }

            // The key must be built exactly like the table keys, with the enum member name after
            // the colon. The dictionary uses the default case-sensitive string comparer, so
            // "linux" with PROFILES misses and returns Unknown, while "LINUX" returns
            // LinuxProfilesDSMFeatureFlag.
            return FeatureFlagNameByDeviceTypeAndResourceTypeMapping.TryGetValue($"{deviceType}:{resourceType}", out var flag)
                ? flag
                : FeatureFlag.Unknown;
        }

        /// <summary>
        /// Same resolution steps as GetResourceFeatureFlagName, but against the entitlement table.
        /// That table lacks the WIN_RT WORKFLOWS and TIME_WINDOW entries, APPLE_OS_X WORKFLOWS and
        /// LINUX WORKFLOWS. So "WIN_RT" with WORKFLOWS gives DSMFeatureFlag as a resource but
        /// Unknown as an entitlement. The dynamic-platform branch is the same in both methods.
        /// </summary>
        public static FeatureFlag GetEntitlementFeatureFlagName(ResourceType resourceType, string deviceType)
        {
            if (DeviceTypeHelper.IsDynamicPlatform(deviceType))
            {
                return DynamicPlatformResourceFeatureFlagNameMapping.TryGetValue(resourceType, out var featureFlagName)
                        ? featureFlagName
                        : FeatureFlag.Unknown;
            }

            return EntitlementFeatureFlagNameByDeviceTypeAndResourceTypeMapping.TryGetValue($"{deviceType}:{resourceType}", out var flag)
                ? flag
                : FeatureFlag.Unknown;
        }

        public static bool TryGetAdminActionFeatureFlagName(string deviceType, out FeatureFlag featureFlag)
        {
            // Dynamic platforms always succeed with the shared constant, before the per-device
            // table is consulted.
            if (DeviceTypeHelper.IsDynamicPlatform(deviceType))
            {
                featureFlag = AdminActionFeatureFlagForDynamicPlatforms;
                return true;
            }

            // Only APPLE, ANDROID and IOT_PRINTER are in the table. For any other type, such as
            // "WIN_RT", the method returns false and featureFlag is set to the enum's default
            // value. A null device type that reaches this line makes Dictionary throw
            // ArgumentNullException.
            return AdminActionByDeviceTypeFeatureFlagMapping.TryGetValue(deviceType, out featureFlag);
        }

        /// <summary>
        /// Dynamic platforms get no special case here. Only ANDROID, APPLE, WINDOWS_MOBILE and
        /// APPLE_VISION succeed, and all four map to the same mobile consolidation flag.
        /// </summary>
        public static bool TryGetEsDrlEventConsolidationFeatureFlag(string deviceType, out FeatureFlag featureFlag)
        {
            return EsDrlEventConsolidationFeatureFlagByDeviceTypeMapping.TryGetValue(deviceType, out featureFlag);
        }

        /// <summary>
        /// Resolves resource types whose onboarding feature flag is enabled in the drift properties
        /// </summary>
        public static bool TryGetOnboardingFeatureEnabledResourceTypes(string deviceType, List<ResourceType> resourceTypes, Dictionary<string, string> driftProperties, out List<ResourceType> onboardingEnabledResourceTypes)
        {
            // The out list is created before any checks, so callers get a non-null, possibly empty
            // list even when the method returns false.
            onboardingEnabledResourceTypes = new List<ResourceType>();
            // With no drift properties or no requested resource types, no flag can be enabled, so
            // the method stops early with an empty list.
            if (driftProperties is null || driftProperties.Count == 0 || resourceTypes is null || resourceTypes.Count == 0)
            {
                return false;
            }

            // Only WIN_RT, APPLE_OS_X, APPLE and ANDROID have onboarding entries, each for
            // WORKFLOWS only. Any other device type falls through with an empty list and returns
            // false.
            if (OnboardingFeatureFlagNameByDeviceTypeAndResourceTypeMapping.TryGetValue(
                    deviceType, out var onboardingFeatureFlagsByResourceType))
            {
                // The loop walks the device's mapping rather than the caller's list, so each
                // resource type is added at most once even if resourceTypes contains duplicates.
                foreach (var resourceType in onboardingFeatureFlagsByResourceType)
                {
                    // All three conditions must hold: the resource was requested, drift properties
                    // contain the flag's enum name as a key, and the value parses as true.
                    // bool.TryParse ignores case, so "True" passes but "1" or "yes" counts as
                    // disabled. For example, "ANDROID" with [WORKFLOWS, APPS] and
                    // {"AndroidOnboardingEntitlementsInWorkflowsFeatureFlag": "true"} yields
                    // [WORKFLOWS].
                    if (resourceTypes.Contains(resourceType.Key)
                        && driftProperties.TryGetValue(resourceType.Value.ToString(), out var enabled)
                        && bool.TryParse(enabled, out var enabledBool) && enabledBool)
                    {
                        onboardingEnabledResourceTypes.Add(resourceType.Key);
                    }
                }
            }

            // Returns true only when at least one resource type matched, so the result always
            // agrees with the out list's emptiness.
            return onboardingEnabledResourceTypes.Count > 0;
        }

        /// <summary>
        /// Uses the same drift-property convention as the onboarding check but for one fixed flag.
        /// A null dictionary, a missing key, an unparsable value or "false" all give false.
        /// </summary>
        public static bool IsAppleDeclarativeMdmProfileViaDdmDeliveryFeatureEnabled(IDictionary<string, string> driftProperties)
        {
            return driftProperties != null
                   && driftProperties.TryGetValue(
                       FeatureFlag.AppleDeclarativeMdmProfileViaDdmDeliveryFeatureFlag.ToString()
                       , out var enabledString)
                   && bool.TryParse(enabledString, out var enabled)
                   && enabled;
        }
    }
}
