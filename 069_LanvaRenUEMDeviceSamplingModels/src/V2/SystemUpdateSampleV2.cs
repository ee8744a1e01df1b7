/*
 * Carries one update's state as a typed sample: identifier, version and build, pending flag,
 * status, failure details, pending reasons and reporting times. GetSampleValueToComputeHash
 * appends a chosen subset of these in fixed order to the caller's builder and returns the
 * builder's whole content. The nested validator requires title, platform, identifier and version,
 * plus a defined status value. SampleType is always Unknown here.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using FluentValidation;
using Newtonsoft.Json;
using SystemTextJsonSerialization = System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    /// <summary>
    /// Service contract class that represents the sample data transmitted from a device to the cloud.
    /// </summary>
    [Serializable]
    public sealed class SystemUpdateSampleV2 : InterrogatorTypedSample
    {
        /// <summary>
        /// Reports Unknown, and unlike the other samples the hash string below does not start with
        /// SampleType.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public override SampleTypes SampleType => SampleTypes.Unknown;

        [JsonProperty("apple_update_identifier"), SystemTextJsonSerialization.JsonPropertyName("apple_update_identifier"), SystemTextJsonSerialization.JsonIgnore(Condition = SystemTextJsonSerialization.JsonIgnoreCondition.WhenWritingNull)]
        public string AppleUpdateIdentifier { get; set; }

        [JsonProperty("is_pending"), SystemTextJsonSerialization.JsonPropertyName("is_pending")]
        public bool IsPending { get; set; }

        [JsonProperty("title"), SystemTextJsonSerialization.JsonPropertyName("title")]
        public string Title { get; set; }

        [JsonProperty("platform"), SystemTextJsonSerialization.JsonPropertyName("platform")]
        public string Platform { get; set; }

        [SystemTextJsonSerialization.JsonPropertyName("version")]
        public string Version { get; set; }

        [JsonProperty("build_version"), SystemTextJsonSerialization.JsonPropertyName("build_version"), SystemTextJsonSerialization.JsonIgnore(Condition = SystemTextJsonSerialization.JsonIgnoreCondition.WhenWritingNull)]
        public string BuildVersion { get; set; }

        /// <summary>
        /// Nullable here; a null count appends nothing to the hash string.
        /// </summary>
        [JsonProperty("failure_count"), SystemTextJsonSerialization.JsonPropertyName("failure_count")]
        public int? FailureCount { get; set; }

        [JsonProperty("latest_failure_reason"), SystemTextJsonSerialization.JsonPropertyName("latest_failure_reason"), SystemTextJsonSerialization.JsonIgnore(Condition = SystemTextJsonSerialization.JsonIgnoreCondition.WhenWritingNull)]
        public string LatestFailureReason { get; set; }

        [JsonProperty("latest_failure_at"), SystemTextJsonSerialization.JsonPropertyName("latest_failure_at"), SystemTextJsonSerialization.JsonIgnore(Condition = SystemTextJsonSerialization.JsonIgnoreCondition.WhenWritingNull)]
        public DateTime? LatestFailureAt { get; set; }

        [JsonProperty("pending_reasons"), SystemTextJsonSerialization.JsonPropertyName("pending_reasons")]
        public List<AppleUpdatePendingReason> PendingReasons { get; set; }

        [JsonProperty("declaration_id"), SystemTextJsonSerialization.JsonPropertyName("declaration_id"), SystemTextJsonSerialization.JsonIgnore(Condition = SystemTextJsonSerialization.JsonIgnoreCondition.WhenWritingNull)]
        public string DeclarationId { get; set; }

        [JsonProperty("apple_status"), SystemTextJsonSerialization.JsonPropertyName("apple_status")]
        public AppleUpdateStatus AppleStatus { get; set; }

        [JsonProperty("targeted_installation_at"), SystemTextJsonSerialization.JsonPropertyName("targeted_installation_at"), SystemTextJsonSerialization.JsonIgnore(Condition = SystemTextJsonSerialization.JsonIgnoreCondition.WhenWritingNull)]
        public DateTime? TargetedInstallationAt { get; set; }

        [JsonProperty("os_version_reported_at"), SystemTextJsonSerialization.JsonPropertyName("os_version_reported_at"), SystemTextJsonSerialization.JsonIgnore(Condition = SystemTextJsonSerialization.JsonIgnoreCondition.WhenWritingNull)]
        public DateTime? OsVersionReportedAt { get; set; }

        /// <summary>
        /// Title, Platform, LatestFailureReason, LatestFailureAt and TargetedInstallationAt are not
        /// appended, so changes to them leave the string unchanged. Values are joined without
        /// separators. For example, identifier "A", version "17.1", no build, IsPending true,
        /// FailureCount 2 and no reasons or report time give "A17.1True", then the status name,
        /// then "2". Text already in the builder stays at the front of the result.
        /// </summary>
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(AppleUpdateIdentifier);
            stringBuilder.Append(Version);
            if (!string.IsNullOrEmpty(BuildVersion))
            {
                stringBuilder.Append(BuildVersion);
            }

            stringBuilder.Append(IsPending);
            stringBuilder.Append(AppleStatus);
            stringBuilder.Append(FailureCount);
            if (!string.IsNullOrEmpty(DeclarationId))
            {
                stringBuilder.Append(DeclarationId);
            }

            // A null list makes the comparison false and is skipped. OrderBy on the enum sorts by
            // underlying value, so reasons given as [B, A] or [A, B], with A below B, both append
            // "A|B".
            if (PendingReasons?.Count > 0)
            {
                // Sort it so that order is kept consistent
                stringBuilder.Append(string.Join("|", PendingReasons.OrderBy(x => x).Select(x => x.ToString())));
            }

            // The round-trip "o" format gives a culture-independent timestamp; a null time appends
            // nothing.
            stringBuilder.Append(OsVersionReportedAt?.ToString("o") ?? string.Empty);

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Built once through the private constructor and shared as Instance.
        /// </summary>
        internal sealed class Validator : AbstractValidator<SystemUpdateSampleV2>
        {
            internal static Validator Instance { get; } = new Validator();

            private Validator()
            {
                RuleFor(s => s.Title).NotEmpty().WithName("Title");
                RuleFor(s => s.Platform).NotEmpty().WithName("Platform");
                // Rejects numbers cast to AppleUpdateStatus that are not defined members of it.
                RuleFor(s => s.AppleStatus).IsInEnum().WithName("AppleStatus");
                RuleFor(s => s.AppleUpdateIdentifier).NotEmpty().WithName("AppleUpdateIdentifier");
                // Version is required here, while BuildVersion, IsPending and the failure fields
                // are not checked.
                RuleFor(s => s.Version).NotEmpty().WithName("Version");
            }

        }
    }
}
