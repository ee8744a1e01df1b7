/*
 * Describes one system update record, with matching Newtonsoft.Json and System.Text.Json
 * attributes so both serializers use the same snake_case keys. A nested FluentValidation validator
 * is exposed as a single shared instance. Several optional strings and dates are left out of
 * System.Text.Json output when null. The numeric and nullable boolean fields go through
 * NumberConverter or BooleanConverter under System.Text.Json only. The validator accepts a record
 * either by its Guid or, when that is empty, by the combination of Apple identifier, pending flag
 * and build version.
 */
using System;
using System.Collections.Generic;
using LanvaRen.UEM.Extensions.Json;
using FluentValidation;
using Newtonsoft.Json;
using SystemTextJson = System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
#pragma warning disable CA1506 // Avoid excessive class coupling
    public class SystemUpdateEntry
    {
        [JsonProperty("update_identifier"), SystemTextJson.JsonPropertyName("update_identifier")]
        public Guid UpdateIdentifier { get; set; }

        [JsonProperty("apple_update_identifier"), SystemTextJson.JsonPropertyName("apple_update_identifier"), SystemTextJson.JsonIgnore(Condition = SystemTextJson.JsonIgnoreCondition.WhenWritingNull)]
        public string AppleUpdateIdentifier { get; set; }

        [JsonProperty("is_pending"), SystemTextJson.JsonPropertyName("is_pending")]
        public bool IsPending { get; set; }

        [JsonProperty("article_id"), SystemTextJson.JsonPropertyName("article_id")]
        public string ArticleId { get; set; }

        [JsonProperty("source"), SystemTextJson.JsonPropertyName("source")]
        public string Source { get; set; }

        [JsonProperty("platform"), SystemTextJson.JsonPropertyName("platform")]
        public string Platform { get; set; }

        /// <summary>
        /// Only System.Text.Json gets a key here; Newtonsoft.Json falls back to the property name
        /// "Version".
        /// </summary>
        [SystemTextJson.JsonPropertyName("version")]
        public string Version { get; set; }

        [JsonProperty("build_version"), SystemTextJson.JsonPropertyName("build_version"), SystemTextJson.JsonIgnore(Condition = SystemTextJson.JsonIgnoreCondition.WhenWritingNull)]
        public string BuildVersion { get; set; }

        /// <summary>
        /// The converter applies only under System.Text.Json; Newtonsoft.Json uses its own number
        /// handling for this value.
        /// </summary>
        [JsonProperty("revision"), SystemTextJson.JsonPropertyName("revision"), SystemTextJson.JsonConverter(typeof(NumberConverter<int?>))]
        public int? Revision { get; set; }

        [JsonProperty("build"), SystemTextJson.JsonPropertyName("build"), SystemTextJson.JsonConverter(typeof(NumberConverter<int?>))]
        public int? Build { get; set; }

        [JsonProperty("status"), SystemTextJson.JsonPropertyName("status")]
        public string Status { get; set; }

        /// <summary>
        /// A missing key leaves the enum at its default value.
        /// </summary>
        [JsonProperty("apple_status"), SystemTextJson.JsonPropertyName("apple_status")]
        public AppleUpdateStatus AppleStatus { get; set; }

        [JsonProperty("installed_at"), SystemTextJson.JsonPropertyName("installed_at")]
        public DateTimeOffset? InstalledAt { get; set; }

        [JsonProperty("size"), SystemTextJson.JsonPropertyName("size"), SystemTextJson.JsonConverter(typeof(NumberConverter<long?>))]
        public long? Size { get; set; }

        [JsonProperty("title"), SystemTextJson.JsonPropertyName("title")]
        public string Title { get; set; }

        [JsonProperty("description"), SystemTextJson.JsonPropertyName("description")]
        public string Description { get; set; }

        [JsonProperty("is_reboot_needed"), SystemTextJson.JsonPropertyName("is_reboot_needed"), SystemTextJson.JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? IsRebootNeeded { get; set; }

        [JsonProperty("update_type"), SystemTextJson.JsonPropertyName("update_type")]
        public string UpdateType { get; set; }

        [JsonProperty("category"), SystemTextJson.JsonPropertyName("category")]
        public string Category { get; set; }

        [JsonProperty("release_date"), SystemTextJson.JsonPropertyName("release_date")]
        public DateTime? ReleaseDate { get; set; }

        /// <summary>
        /// Non-nullable, so an absent failure_count reads as 0, unlike SystemUpdateSampleV2 where
        /// the same key maps to a nullable int.
        /// </summary>
        [JsonProperty("failure_count"), SystemTextJson.JsonPropertyName("failure_count")]
        public int FailureCount { get; set; }

        [JsonProperty("latest_failure_reason"), SystemTextJson.JsonPropertyName("latest_failure_reason"), SystemTextJson.JsonIgnore(Condition = SystemTextJson.JsonIgnoreCondition.WhenWritingNull)]
        public string LatestFailureReason { get; set; }

        [JsonProperty("latest_failure_at"), SystemTextJson.JsonPropertyName("latest_failure_at"), SystemTextJson.JsonIgnore(Condition = SystemTextJson.JsonIgnoreCondition.WhenWritingNull)]
        public DateTime? LatestFailureAt { get; set; }

        [JsonProperty("pending_reasons"), SystemTextJson.JsonPropertyName("pending_reasons")]
        public List<AppleUpdatePendingReason> PendingReasons { get; set; }

        [JsonProperty("declaration_id"), SystemTextJson.JsonPropertyName("declaration_id"), SystemTextJson.JsonIgnore(Condition = SystemTextJson.JsonIgnoreCondition.WhenWritingNull)]
        public string DeclarationId { get; set; }

        /// <summary>
        /// The private constructor means Instance is the only validator, so its rules are built
        /// once and shared.
        /// </summary>
        internal sealed class Validator : AbstractValidator<SystemUpdateEntry>
        {
            internal static Validator Instance { get; } = new Validator();

            private Validator()
            {
                // && binds tighter than ||, so the record passes with a non-empty Guid, or with
                // all three of a non-blank AppleUpdateIdentifier, IsPending true and a non-blank
                // BuildVersion. For example Guid.Empty with identifier "X" and IsPending false
                // fails even when a build version is set. Failures are reported under the name
                // UpdateIdentifier.
                RuleFor(s => s).Must(s => s.UpdateIdentifier != Guid.Empty ||
                !string.IsNullOrWhiteSpace(s.AppleUpdateIdentifier) && s.IsPending && !string.IsNullOrWhiteSpace(s.BuildVersion)).WithName("UpdateIdentifier");
                RuleFor(s => s.Title).NotEmpty().WithName("Title");
                RuleFor(s => s.Platform).NotEmpty().WithName("Platform");
                RuleFor(s => s.Status).NotEmpty().WithName("Status");
                // Source is required only when Platform equals "WIN_RT" ignoring case; a null
                // Platform makes string.Equals false, so only the Platform rule above reports it.
                RuleFor(s => s.Source).NotEmpty().When(s => string.Equals(s.Platform, "WIN_RT", StringComparison.InvariantCultureIgnoreCase)).WithName("Source");
            }
        }
    }
}
