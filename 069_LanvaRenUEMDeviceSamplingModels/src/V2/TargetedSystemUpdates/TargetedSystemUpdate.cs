/*
 * Holds one targeted system update entry as it appears inside a list sample, with each property
 * mapped to a snake_case JSON key for both Newtonsoft.Json and System.Text.Json. Its nested
 * validator gets all of its rules from TargetedSystemUpdateValidationHelper.
 * TargetedSystemUpdateListSample applies that validator to every element of its list.
 */
using System;
using FluentValidation;
using JsonSubTypes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LanvaRen.UEM.DeviceSampling.Models.Extensions.Validation;
using FluentValidation.Results;
using FluentValidation.Validators;
using LanvaRen.UEM.DeviceSampling.Models.PropertyValidators;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.TargetedSystemUpdates
{
    [Serializable]
    public sealed class TargetedSystemUpdate
    {
        /// <summary>
        /// Each property carries a Newtonsoft JsonProperty and a System.Text.Json JsonPropertyName
        /// with the same key, so either serializer reads and writes the same names; a rename has to
        /// change both attributes.
        /// </summary>
        [JsonProperty("uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("uuid")]
        public Guid Uuid { get; set; }

        [JsonProperty("revision_number")]
        [System.Text.Json.Serialization.JsonPropertyName("revision_number")]
        public string RevisionNumber { get; set; }

        [JsonProperty("external_update_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("external_update_uuid")]
        public Guid ExternalUpdateUuid { get; set; }

        [JsonProperty("status")]
        [System.Text.Json.Serialization.JsonPropertyName("status")]
        public SupportedTargetedSystemUpdateStatus Status { get; set; }

        [JsonProperty("status_detail")]
        [System.Text.Json.Serialization.JsonPropertyName("status_detail")]
        public SupportedTargetedSystemUpdateStatusDetail StatusDetail { get; set; }

        [JsonProperty("reported_at")]
        [System.Text.Json.Serialization.JsonPropertyName("reported_at")]
        public DateTimeOffset ReportedAt { get; set; }

        /// <summary>
        /// Null is allowed here, but the hash helper appends null as 0, so a null count and a count
        /// of 0 give the same hash string.
        /// </summary>
        [JsonProperty("failure_count")]
        [System.Text.Json.Serialization.JsonPropertyName("failure_count")]
        public int? FailureCount { get; set; }

        [JsonProperty("article_id")]
        [System.Text.Json.Serialization.JsonPropertyName("article_id")]
        public string ArticleId { get; set; }

        [JsonProperty("deployment_version_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("deployment_version_uuid")]
        public Guid? DeploymentVersionUuid { get; set; }

        [JsonProperty("installed_at")]
        [System.Text.Json.Serialization.JsonPropertyName("installed_at")]
        public DateTimeOffset? InstalledAt { get; set; }

        [JsonProperty("downloaded_at")]
        [System.Text.Json.Serialization.JsonPropertyName("downloaded_at")]
        public DateTimeOffset? DownloadedAt { get; set; }

        /// <summary>
        /// The constructor is private, so Instance is the only validator of this type, and its
        /// rules are registered once when the helper runs inside the constructor.
        /// </summary>
        internal sealed class Validator : AbstractValidator<TargetedSystemUpdate>
        {
            private Validator()
            {
                TargetedSystemUpdateValidationHelper.Validate(this);
            }

            internal static Validator Instance { get; } = new Validator();
        }
    }
}
