/*
 * Turns blocked-resource records into desired resources with action type REMOVE, to be executed
 * now, with a blocking-policy reason. Each record's blocking overrides become action sources whose
 * Source origin is set to Overrides. The resource data comes from the blocked resource when there
 * is one, with version and target read from its property bag; otherwise it comes from the blocked
 * override. The list method first groups records by resource UUID and merges each group into a
 * single record before mapping, so each UUID yields one entry.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using System.Collections.Generic;
using System.Linq;

namespace LanvaRen.UEM.DesiredStateManagement.Extensions
{
    public static class BlockedResourceDetailsExtensions
    {
        public static MutableDesiredResource MapToDesiredResource(this BlockedResourceDetails blockedResourceDetail)
        {
            // ToArray runs the projection, including the Origin assignments, once, before any
            // branch below uses the sources.
            var blockingSources = blockedResourceDetail.BlockingOverrides.Select(ovrride =>
            {
                // A missing Source is replaced with a new one so that Origin can always be set.
                var ovrridesource = ovrride.Source ?? new Source();
                ovrridesource.Origin = SourceOrigin.Overrides;
                return new Entity.ConflictResolution.ActionSource(true)
                {
                    Source = ovrridesource,
                    ActionType = ovrride.ActionType
                };
            }).ToArray();
            // Stays null and is returned as null when the record has neither a blocked resource
            // nor a blocked override.
            MutableDesiredResource desiredResource = null;
            // Both present: every resource field comes from the blocked resource, and only the
            // policy is taken from the override.
            if (blockedResourceDetail.BlockedResource != null && blockedResourceDetail.BlockedOverride != null)
            {
                var (version, target) = GetVersionAndTargetFromPropertyBag(blockedResourceDetail);

                desiredResource = new MutableDesiredResource().SetUuid(blockedResourceDetail.BlockedResource.Uuid)
                    .SetAssignmentStatus(blockedResourceDetail.BlockedResource.AssignmentStatus)
                    .SetType(blockedResourceDetail.BlockedResource.Type)
                    .SetProperties(blockedResourceDetail.BlockedResource.Properties)
                    .SetActionType("REMOVE")
                    .SetVersion(version)
                    .SetTarget(target)
                    .SetPolicy(blockedResourceDetail.BlockedOverride.Policy)
                    .SetResolvedSources(blockingSources)
                    .SetActionExecutionPolicy(ActionExecutionPolicy.EXECUTE_NOW)
                    .SetActionExecutionPolicyReason(ActionExecutionPolicyReason.BLOCKING_POLICY);
            }
            else if (blockedResourceDetail.BlockedResource != null)
            {
                // Resource only: the same mapping as the branch above, except that no policy is
                // set.
                var (version, target) = GetVersionAndTargetFromPropertyBag(blockedResourceDetail);

                desiredResource = new MutableDesiredResource().SetUuid(blockedResourceDetail.BlockedResource.Uuid)
                    .SetAssignmentStatus(blockedResourceDetail.BlockedResource.AssignmentStatus)
                    .SetType(blockedResourceDetail.BlockedResource.Type)
                    .SetProperties(blockedResourceDetail.BlockedResource.Properties)
                    .SetActionType("REMOVE")
                    .SetVersion(version)
                    .SetTarget(target)
                    .SetResolvedSources(blockingSources)
                    .SetActionExecutionPolicy(ActionExecutionPolicy.EXECUTE_NOW)
                    .SetActionExecutionPolicyReason(ActionExecutionPolicyReason.BLOCKING_POLICY);
            }
            else if (blockedResourceDetail.BlockedOverride != null)
            {
                // Override only: the override's MetaData becomes the properties, and it is created
                // empty when missing. This writes back into the override object that was passed
                // in.
                if (blockedResourceDetail.BlockedOverride.MetaData == null)
                {
                    blockedResourceDetail.BlockedOverride.MetaData = new Dictionary<string, string>();
                }

                // For profiles, version and target are also stored in the metadata under the same
                // keys that GetVersionAndTargetFromPropertyBag reads, overwriting any existing
                // entries with those keys.
                if (blockedResourceDetail.BlockedOverride.ResourceType == ResourceType.PROFILES)
                {
                    blockedResourceDetail.BlockedOverride.MetaData["version"] = blockedResourceDetail.BlockedOverride.Version;
                    blockedResourceDetail.BlockedOverride.MetaData["target"] = blockedResourceDetail.BlockedOverride.Target;
                }

                desiredResource = new MutableDesiredResource().SetUuid(blockedResourceDetail.BlockedOverride.ResourceUuid)
                  .SetActionType("REMOVE")
                  .SetProperties(blockedResourceDetail.BlockedOverride.MetaData)
                  .SetTarget(blockedResourceDetail.BlockedOverride.Target)
                  .SetVersion(blockedResourceDetail.BlockedOverride.Version)
                  .SetType(blockedResourceDetail.BlockedOverride.ResourceType)
                  .SetPolicy(blockedResourceDetail.BlockedOverride.Policy)
                  .SetResolvedSources(blockingSources)
                  .SetActionExecutionPolicy(ActionExecutionPolicy.EXECUTE_NOW)
                  .SetActionExecutionPolicyReason(ActionExecutionPolicyReason.BLOCKING_POLICY);
            }

            return desiredResource;
        }

        /// <summary>
        /// For each UUID group, the first record that has a blocked resource and the first that has
        /// a blocked override are combined, and BlockingOverrides is taken only from the group's
        /// first record. Example: record A (resource only) and record B (override only) with the
        /// same UUID merge into one record with both, which is mapped by the first branch. A group
        /// with neither yields a null entry in the list.
        /// </summary>
        public static List<MutableDesiredResource> MapToUniqueDesiredResourceList(this List<BlockedResourceDetails> blockedResourceDetails)
        {
            return blockedResourceDetails.GroupBy(g => g.ResourceUuid)
                .Select(g => new BlockedResourceDetails(g.FirstOrDefault(r => r.BlockedResource != null)?.BlockedResource, g.FirstOrDefault(o => o.BlockedOverride != null)?.BlockedOverride, g.First().BlockingOverrides)).Select(item => item.MapToDesiredResource()).ToList();
        }

        /// <summary>
        /// A missing "version" or "target" key yields an empty string. Both callers run only when
        /// BlockedResource is non-null.
        /// </summary>
        private static (string, string) GetVersionAndTargetFromPropertyBag(BlockedResourceDetails blockedResourceDetail)
        {
            string version = blockedResourceDetail.BlockedResource.Properties.TryGetValue("version", out string val) ?
                val : string.Empty;
            string target = blockedResourceDetail.BlockedResource.Properties.TryGetValue("target", out val) ?
                val : string.Empty;

            return (version, target);
        }
    }

}
