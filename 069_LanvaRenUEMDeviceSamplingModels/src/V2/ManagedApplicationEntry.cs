/*
 * Describes one managed application entry. Nullable and string members are left out of
 * System.Text.Json output when null, while value-type members are always written. A nested
 * singleton validator requires a non-blank bundle identifier and a defined Status, and
 * ManagedApplicationListSample reuses it for its entries.
 */
using System;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Extensions.Json;
using FluentValidation;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class ManagedApplicationEntry
    {
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string BundleIdentifier { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string UnusedRedemptionCode { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string Name { get; set; }

        [JsonConverter(typeof(NumberConverter<int>))]
        public int Flags { get; set; }

        public ManagedStatus Status { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? HasFeedback { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? HasConfiguration { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public Guid? AppDeploymentVersionUuid { get; set; }

        public Guid ApplicationUuid { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string Version { get; set; }

        public SupportedApplicationType ApplicationType { get; set; }

        public bool IsEnriched { get; set; }

        /// <summary>
        /// Only this member carries a Newtonsoft name, so IsDeviceScopedApp maps to is_device_scope
        /// under both serializers. The other members have no explicit name attribute.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("is_device_scope")]
        [JsonPropertyName("is_device_scope")]
        [JsonConverter(typeof(BooleanConverter<bool>))]
        public bool IsDeviceScopedApp { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? IsSystemApp { get; set; }

        [JsonConverter(typeof(BooleanConverter<bool>))]
        public bool IsProvisioningEnabled { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string BuildVersion { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string ExternalVersionIdentifier { get; set; }

        /// <summary>
        /// Source is not among the fields ManagedApplicationListSample appends to its hash input,
        /// so a change here alone leaves that string the same.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public ManagedAppSampleSource? Source { get; set; }

        internal sealed class Validator : AbstractValidator<ManagedApplicationEntry>
        {
            internal static Validator Instance { get; } = new();

            private Validator()
            {
                // FluentValidation's NotEmpty also fails on whitespace-only strings, so an
                // identifier of spaces is rejected. The list sample sorts entries by this value
                // before hashing.
                RuleFor(s => s.BundleIdentifier)
                    .NotNull().NotEmpty()
                    .WithName("BundleIdentifier");

                RuleFor(s => s.Status)
                    .IsInEnum().WithName("Status");
            }
        }
    }
}
