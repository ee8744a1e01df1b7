/*
 * Describes one targeted system update as it moves to and from JSON: its own uuid, the external
 * update's uuid and revision number, its name, description, article id and classification. It also
 * carries the distribution contents to download and the deployment configuration that governs
 * installation. Every property maps to a snake_case JSON name, and none is left out when null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace LanvaRen.UEM.SyncML.Generator.Model.Api.TargetedSystemUpdate
{
    public class TargetedSystemUpdateDetails
    {
        [JsonProperty("targeted_system_update_uuid")]
        public string TargetedSystemUpdateUuid { get; set; }

        [JsonProperty("external_update_uuid")]
        public string ExternalUpdateUuid { get; set; }

        [JsonProperty("revision_number")]
        public string RevisionNumber { get; set; }

        [JsonProperty("update_name")]
        public string UpdateName { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("article_id")]
        public string ArticleId { get; set; }

        [JsonProperty("classification")]
        public string Classification { get; set; }

        [JsonProperty("distribution_contents")]
        public IList<DistributionContent> DistributionContents { get; set; }

        [JsonProperty("deployment_configuration")]
        public DeploymentConfiguration DeploymentConfiguration { get; set; }
    }
}
