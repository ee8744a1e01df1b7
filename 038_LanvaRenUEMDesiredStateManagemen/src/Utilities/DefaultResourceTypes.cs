/*
 * Answers whether a resource type is a default for a given device type string by looking it up in
 * a fixed read-only map keyed by device type strings from Constants.DeviceType. Device types
 * missing from the map have no defaults, so the answer is false for them.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using EnsureThat;
using System.Collections.Generic;

namespace LanvaRen.UEM.DesiredStateManagement.Utilities
{
    public static class DefaultResourceTypes
    {
        /// <summary>
        /// Map of device type which is sent in device entitlements and default resource types defined for it.
        /// Device type received in device entitlements is a combination of device type + device sub type.
        /// If sub type is null or empty then device type is received directly.
        /// </summary>
        private static readonly IReadOnlyDictionary<string, HashSet<ResourceType>> DeviceTypeToDefaultResourceTypesMap =
            new Dictionary<string, HashSet<ResourceType>>
            {
                // WIN_RT is combination of device type WINDOWS + device sub type RT
                { Constants.DeviceType.WINRT, new HashSet<ResourceType> { ResourceType.WORKFLOWS, ResourceType.TIME_WINDOW, ResourceType.COMPLIANCE_POLICY } },
                { Constants.DeviceType.APPLE, new HashSet<ResourceType> { ResourceType.COMPLIANCE_POLICY } },
                { Constants.DeviceType.ANDROID, new HashSet<ResourceType> { ResourceType.COMPLIANCE_POLICY } },
                { Constants.DeviceType.APPLEOSX, new HashSet<ResourceType> { ResourceType.WORKFLOWS, ResourceType.TIME_WINDOW, ResourceType.COMPLIANCE_POLICY } }
            };

        public static bool IsDefaultResourceType(string deviceType, ResourceType resourceType)
        {
            // A null, empty or whitespace device type throws here instead of returning false.
            EnsureThat.EnsureThatStringExtensions.IsNotNullOrWhiteSpace(EnsureThat.Ensure.That(deviceType, nameof(deviceType)));

            // The default Dictionary comparer is ordinal, so apple does not match APPLE. Worked
            // case: APPLE with WORKFLOWS gives false, because its set holds only
            // COMPLIANCE_POLICY, and LINUX gives false for any type.
            return DeviceTypeToDefaultResourceTypesMap.TryGetValue(deviceType, out var defaultResourceTypes) && defaultResourceTypes.Contains(resourceType);
        }
    }
}
