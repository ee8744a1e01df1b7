/*
 * Carries a single targeted system update as a sample of its own, with the same fields and JSON
 * keys as TargetedSystemUpdate. Its hash string is the sample type followed by the fields appended
 * by TargetedSystemUpdateHashHelper. Its validator registers the same rule set through the
 * TargetedSystemUpdateSample overload of TargetedSystemUpdateValidationHelper.
 */
using System;
using System.Linq;
using FluentValidation;
using JsonSubTypes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LanvaRen.UEM.DeviceSampling.Models.Extensions.Validation;
using FluentValidation.Results;
using FluentValidation.Validators;
using LanvaRen.UEM.DeviceSampling.Models.PropertyValidators;
using System.Text;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.TargetedSystemUpdates
{
    public sealed class TargetedSystemUpdateSample : InterrogatorTypedSample
    {
        /// <summary>
        /// The properties mirror TargetedSystemUpdate one for one, and the hash and validation
        /// helpers keep a separate overload for each type, so a property added here must also be
        /// added to those overloads to be hashed or checked.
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

        /// <summary>
        /// ReportedAt is validated but not appended by the hash helper, so two samples that differ
        /// only in ReportedAt produce the same hash string.
        /// </summary>
        [JsonProperty("reported_at")]
        [System.Text.Json.Serialization.JsonPropertyName("reported_at")]
        public DateTimeOffset ReportedAt { get; set; }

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

        public override SampleTypes SampleType => SampleTypes.Unknown;

        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            // The sample type comes first, then the ten fields in the helper's fixed order with no
            // separators; the builder passed in is appended to, not cleared, so any text already
            // in it ends up in the result.
            stringBuilder.Append(SampleType);
            TargetedSystemUpdateHashHelper.AppendUpdatePropertiesForHash(stringBuilder, this);
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Like the other validators, it is reachable only through the static Instance, built once
        /// by the private constructor.
        /// </summary>
        internal sealed class Validator : AbstractValidator<TargetedSystemUpdateSample>
        {
            private Validator()
            {
                TargetedSystemUpdateValidationHelper.Validate(this);
            }

            internal static Validator Instance { get; } = new Validator();
        }
    }
}
