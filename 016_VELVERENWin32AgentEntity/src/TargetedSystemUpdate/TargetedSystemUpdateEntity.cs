/*
 * State of one targeted system update as JSON: uuid and revision, external update and deployment
 * version guids, status and status detail enums, article id, install and download times, and a
 * failure count.
 */
namespace VELVEREN.Win32.Agent.Entity.TargetedSystemUpdate
{
    using LanvaRen.UEM.DeviceSampling.Models.V2.TargetedSystemUpdates;
    using Newtonsoft.Json;
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Because of DataContract, Newtonsoft serializes only members that opt in, and each property
    /// here opts in through JsonProperty; a new property without that attribute would be skipped.
    /// </summary>
    [DataContract]
    public class TargetedSystemUpdateEntity
    {
        [JsonProperty("uuid")]
        public Guid Uuid { get; set; }

        [JsonProperty("revision_number")]
        public string RevisionNumber { get; set; }

        [JsonProperty("external_update_uuid")]
        public Guid? ExternalUpdateUuid { get; set; }

        /// <summary>
        /// Nullable, so an absent status stays null instead of taking the enum's default value.
        /// </summary>
        [JsonProperty("status")]
        public SupportedTargetedSystemUpdateStatus? Status { get; set; }

        [JsonProperty("status_detail")]
        public SupportedTargetedSystemUpdateStatusDetail? StatusDetail { get; set; }

        [JsonProperty("article_id")]
        public string ArticleId { get; set; }

        [JsonProperty("installed_at")]
        public DateTimeOffset? InstalledAt { get; set; }

        [JsonProperty("downloaded_at")]
        public DateTimeOffset? DownloadedAt { get; set; }

        [JsonProperty("deployment_version_uuid")]
        public Guid? DeploymentVersionUuid { get; set; }

        [JsonProperty("failure_count")]
        public int? FailureCount { get; set; }
    }
}
