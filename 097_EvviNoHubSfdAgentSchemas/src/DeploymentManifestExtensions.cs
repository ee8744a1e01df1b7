/*
 * Extension methods that read values out of a deserialized DeploymentManifest so callers don't
 * have to walk its nested arrays themselves. Each lookup uses null-conditional access, so a null
 * manifest or a missing section gives false, null, zero or default instead of an exception. The
 * bool-returning methods follow a try pattern: the value goes to an out parameter and the return
 * says whether it was found. GetUpgradeCode relies on IsPatch to choose between the identity and
 * the property list as its source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviNo.Hub.SfdAgent.Common;

// ReSharper disable once CheckNamespace
namespace EvviNo.Hub.SfdAgent.Schemas
{
    public static class DeploymentManifestExtensions
    {
        /// <summary>
        /// A patch with a non-empty Identity.ExternalID takes that ID as the source. A patch with
        /// an empty ExternalID, and every non-patch, falls through to the UPGRADECODE property,
        /// matched by Id ignoring case and used only when its Item is an MSIQuery.
        /// </summary>
        public static bool GetUpgradeCode(this DeploymentManifest deploymentManifest, out Guid upgradeCode)
        {
            if (!string.IsNullOrEmpty(deploymentManifest?.Identity?.ExternalID) && deploymentManifest.IsPatch())
            {
                // TUM packages store the upgrade code as ExternalID
                return deploymentManifest.Identity.ExternalID.FromString(out upgradeCode);
            }

            return ((deploymentManifest?.Properties?.FirstOrDefault(p =>
                string.Equals(p.Id, "UPGRADECODE", StringComparison.InvariantCultureIgnoreCase))
                ?.Item as MSIQuery)?.UpgradeCode).FromString(out upgradeCode);
        }

        /// <summary>
        /// Same lookup as the fallback in GetUpgradeCode, but it reads the PRODUCTCODE property and
        /// the MSIQuery's ProductCode, and it has no identity-based path.
        /// </summary>
        public static bool GetProductCode(this DeploymentManifest deploymentManifest, out Guid productCode)
        {
            return ((deploymentManifest?.Properties?.FirstOrDefault(p =>
                string.Equals(p.Id, "PRODUCTCODE", StringComparison.InvariantCultureIgnoreCase))
                ?.Item as MSIQuery)?.ProductCode).FromString(out productCode);
        }

        /// <summary>
        /// ResourceType counts only when ResourceTypeSpecified is true, so a TargetedSystemUpdate
        /// value with the flag false is not treated as a patch.
        /// </summary>
        public static bool IsPatch(this DeploymentManifest deploymentManifest)
        {
            return deploymentManifest?.Identity?.ResourceTypeSpecified == true
                   && deploymentManifest.Identity.ResourceType ==
                   DeploymentManifestIdentityResourceType.TargetedSystemUpdate;
        }

        public static bool GetContentManifestId(this DeploymentManifest deploymentManifest, out Guid cmId)
        {
            return (deploymentManifest?.ContentManifest?.Id).FromString(out cmId);
        }

        /// <summary>
        /// True when any deploy method with Id detect has Type CONDITION in any letter case; other
        /// detect methods next to it don't change the result.
        /// </summary>
        public static bool IsDetectionMethodCondition(this DeploymentManifest manifest)
        {
            return manifest?.Deploy?.Any(m =>
                       m.Id == DeploymentManifestMethodID.detect &&
                       string.Equals(m.Type, "CONDITION", StringComparison.InvariantCultureIgnoreCase)) == true;
        }

        /// <summary>
        /// A null manifest or a null Dependencies array counts as zero dependencies.
        /// </summary>
        public static uint GetDependencyCount(this DeploymentManifest manifest)
        {
            return (uint?) manifest?.Dependencies?.Length ?? 0;
        }


        public static bool GetDependencyInfo(this DeploymentManifest manifest,
            uint index,
            out DeploymentManifestDependency dependency)
        {
            // The index is checked against the length before indexing, and a null manifest or
            // array counts as length zero, so every index fails there; for example, index 2 with
            // two dependencies returns false and a null dependency.
            if ((manifest?.Dependencies?.Length ?? 0) <= index)
            {
                dependency = null;
                return false;
            }

            dependency = manifest.Dependencies[index];
            return true;
        }

        /// <summary>
        /// Uses the first deploy method with the requested Id and copies its key items into a
        /// dictionary that compares names ignoring case, so two keys whose names differ only in
        /// case make Add throw; items that are not keys are skipped.
        /// </summary>
        public static bool GetMethod(this DeploymentManifest manifest,
            DeploymentManifestMethodID method,
            out string type,
            out IDictionary<string, object> properties)
        {
            DeploymentManifestMethod deploymentMethod =
                manifest?.Deploy?.Where(m => m.Id == method)?.Select(m => m)?.FirstOrDefault();
            if (deploymentMethod != null)
            {
                type = deploymentMethod.Type;
                properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                foreach (DeploymentManifestMethodKey key in deploymentMethod.Items.OfType<DeploymentManifestMethodKey>()
                ) // 'List' element is a single key so we can ignore it (empty string)
                {
                    properties.Add(key.Name, key.Value);
                }

                return true;
            }

            type = null;
            properties = null;
            return false;
        }

        /// <summary>
        /// Returns the string items of the first method with that Id, copied into a list, and drops
        /// items of any other type.
        /// </summary>
        public static bool GetMethod(this DeploymentManifest manifest,
            DeploymentManifestMethodID method,
            out string type,
            out IEnumerable<string> items)
        {
            DeploymentManifestMethod deploymentMethod =
                manifest?.Deploy?.Where(m => m.Id == method)?.Select(m => m)?.FirstOrDefault();
            if (deploymentMethod != null)
            {
                type = deploymentMethod.Type;
                items = deploymentMethod.Items.OfType<string>()
                    .ToList(); // items should always be of type string
                return true;
            }

            type = null;
            items = null;
            return false;
        }

        /// <summary>
        /// Unlike the dictionary overload, this matches the key name case-sensitively. When the
        /// method exists but the key does not, type is still set while property is null and the
        /// result is false; only a missing method leaves type null as well.
        /// </summary>
        public static bool GetMethodProperty(this DeploymentManifest manifest,
            DeploymentManifestMethodID method,
            string name,
            out string type,
            out string property)
        {
            DeploymentManifestMethod deploymentMethod =
                manifest?.Deploy?.Where(m => m.Id == method)?.Select(m => m)?.FirstOrDefault();
            if (deploymentMethod != null)
            {
                type = deploymentMethod.Type;
                DeploymentManifestMethodKey deploymentManifestMethodKey = deploymentMethod
                    .Items.OfType<DeploymentManifestMethodKey>()
                    .FirstOrDefault(i => string.Equals(i.Name, name));
                if (deploymentManifestMethodKey == null)
                {
                    property = null;
                    return false;
                }

                property = deploymentManifestMethodKey.Value;
                return true;
            }

            type = null;
            property = null;
            return false;
        }

        /// <summary>
        /// Picks the first property whose Id matches ignoring case and whose Item is a T. A
        /// matching Id that holds another type is skipped, and default(T) is returned when nothing
        /// fits, for example null for a class type.
        /// </summary>
        public static T GetProperty<T>(this DeploymentManifest manifest, string id)
        {
            if (manifest?.Properties == null)
            {
                return default(T);
            }

            return manifest.Properties.Where(p => string.Equals(id, p.Id, StringComparison.OrdinalIgnoreCase) &&
                                                  p.Item is T)
                .Select(p => (T)p.Item).FirstOrDefault();
        }
    }
}
