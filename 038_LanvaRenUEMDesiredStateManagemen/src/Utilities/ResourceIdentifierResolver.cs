/*
 * Reads and writes a resource's identifier in a string property bag, choosing the key by resource
 * type: external_update_uuid for TARGETED_SYSTEM_UPDATE and package_identifier for every other
 * type. Resolve therefore reads back what ApplyInboundResourceIdentifier stored.
 */
using System.Collections.Generic;
using LanvaRen.UEM.DesiredStateManagement.Entity;

namespace LanvaRen.UEM.DesiredStateManagement.Utilities
{
    public static class ResourceIdentifierResolver
    {
        public static string Resolve(IDictionary<string, string> properties, ResourceType resourceType)
        {
            if (properties == null)
            {
                return string.Empty;
            }

            if (resourceType == ResourceType.TARGETED_SYSTEM_UPDATE)
            {
                return TryGet(properties, "external_update_uuid");
            }

            return TryGet(properties, "package_identifier");
        }

        /// <summary>
        /// Unlike Resolve, this does not check properties for null, so callers must pass a bag. A
        /// null identifier is stored as an empty string, and any value already under the key is
        /// overwritten.
        /// </summary>
        public static void ApplyInboundResourceIdentifier(IDictionary<string, string> properties, ResourceType resourceType, string resourceIdentifier)
        {
            if (resourceType == ResourceType.TARGETED_SYSTEM_UPDATE)
            {
                properties["external_update_uuid"] = resourceIdentifier ?? string.Empty;
                return;
            }

            properties["package_identifier"] = resourceIdentifier ?? string.Empty;
        }

        private static string TryGet(IDictionary<string, string> propertyBag, string key)
        {
            return propertyBag != null && propertyBag.TryGetValue(key, out string value)
                ? value
                : string.Empty;
        }
    }
}
