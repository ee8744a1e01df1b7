/*
 * Holds one targeted-update request and builds it from a ResourceAction's property bag. Missing
 * scalar properties become empty strings rather than null. Only the "target" and "article_id" keys
 * that are actually present are copied into MetaData, which is always a new, non-null dictionary.
 */
namespace EvviNo.Hub.DeviceManagementResources.TargetedSystemUpdates.Entities
{
    using System;
    using System.Collections.Generic;

    using LanvaRen.UEM.DesiredStateManagement.Entity;

    /// <summary>
    /// Represents a processing request for a targeted system update.
    /// </summary>
    public class TargetedSystemUpdateProcessingRequest
    {
        /// <summary>
        /// Gets or sets the UUID of the targeted system update.
        /// </summary>
        public Guid TargetedSystemUpdateUuid { get; set; }

        /// <summary>
        /// Gets or sets the external update UUID.
        /// </summary>
        public string ExternalUpdateUuid { get; set; }

        /// <summary>
        /// Gets or sets the revision number of the targeted system update.
        /// </summary>
        public string RevisionNumber { get; set; }

        /// <summary>
        /// Gets or sets the deployment version UUID.
        /// </summary>
        public string DeploymentVersionUuid { get; set; }

        /// <summary>
        /// Gets or sets the metadata associated with the targeted system update.
        /// </summary>
        public IDictionary<string, string> MetaData { get; set; }

        /// <summary>
        /// Creates a TargetedSystemUpdateProcessingRequest from a ResourceAction.
        /// </summary>
        /// <param name="resourceAction">The resource action to create the processing request from.</param>
        /// <returns>A new instance of TargetedSystemUpdateProcessingRequest.</returns>
        public static TargetedSystemUpdateProcessingRequest CreateFromResourceAction(ResourceAction resourceAction)
        {
            var metaData = new Dictionary<string, string>();

            // When Properties is null, the ?. yields null and ?? false skips the branch, so a
            // missing bag and a missing key are treated the same.
            if (resourceAction.Properties?.TryGetValue("target", out string target) ?? false)
            {
                metaData.Add("target", target);
            }

            if (resourceAction.Properties?.TryGetValue("article_id", out string articleId) ?? false)
            {
                metaData.Add("article_id", articleId);
            }

            return new TargetedSystemUpdateProcessingRequest
            {
                TargetedSystemUpdateUuid = resourceAction.ResourceUuid,
                DeploymentVersionUuid = resourceAction.Properties?.TryGetValue("deployment_version_uuid", out string deploymentVersionUuid) ?? false ? deploymentVersionUuid : string.Empty,
                ExternalUpdateUuid = resourceAction.Properties?.TryGetValue("external_update_uuid", out string externalUpdateUuid) ?? false ? externalUpdateUuid : string.Empty,
                RevisionNumber = resourceAction.Properties?.TryGetValue("version", out string version) ?? false ? version : string.Empty,
                MetaData = metaData
            };
        }
    }
}
