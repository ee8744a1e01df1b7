namespace LanvaRen.UEM.DesiredStateManagement.Services.Entitlements
{
    using System.Collections.Generic;
    using LanvaRen.UEM.DesiredStateManagement.Extensions;

    /// <summary>
    /// Shared logic for merging entitlement resource metadata into desired resource properties.
    /// </summary>
    public static class EntitlementResourcePropertiesMerge
    {
        /// <summary>
        /// Merges metadata supplied from the entitlement resource response into the resource properties.
        /// </summary>
        /// <param name="properties">Properties from <c>resource.properties</c> (may be null).</param>
        /// <param name="entitlementMetadata">Metadata map from <c>entitlementsFromService.metadata</c> (may be null).</param>
        /// <returns>A new dictionary containing the merged properties.</returns>
        public static Dictionary<string, string> MergeEntitlementMetadataIntoProperties(
            IDictionary<string, string> properties,
            Dictionary<string, string> entitlementMetadata)
        {
            if (properties == null)
            {
                properties = new Dictionary<string, string>();
            }

            if (entitlementMetadata == null || entitlementMetadata.Count == 0)
            {
                return new Dictionary<string, string>(properties);
            }

            return new Dictionary<string, string>(properties.GetMergedProperties(entitlementMetadata));
        }
    }
}
