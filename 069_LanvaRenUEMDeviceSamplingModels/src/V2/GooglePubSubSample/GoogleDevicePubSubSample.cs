using LanvaRen.UEM.Extensions.Json;
using FluentValidation;
using FluentValidation.Results;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Text;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.GooglePubSubSample
{
    /// <summary>
    /// Android device state. Null members are omitted on write by both JSON serializers, so an
    /// unset field does not appear in the output.
    /// </summary>
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class GoogleDevicePubSubSample : BaseSample
    {
        /// <summary>
        /// The name of the property that BaseSample is told to ignore, passed in through the
        /// constructor below.
        /// </summary>
        private const string ETag = "ETag";

        /// <summary>
        /// Property names passed to BaseSample. ETag is listed here so that it does not count
        /// towards the sample's hash.
        /// </summary>
        private static readonly HashSet<string> IgnoredProperties = new HashSet<string>
        {
            ETag
        };

        /// <summary>
        /// Hands the ignored-property set to the base class. Every instance shares this one static
        /// set.
        /// </summary>
        public GoogleDevicePubSubSample() : base(IgnoredProperties)
        {
        }

        /// <summary>
        /// Resource name in the format enterprises/{enterprise}/devices/{device}.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string Name { get; set; }

        /// <summary>
        /// The name of the policy currently applied to the device.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string AppliedPolicyName { get; set; }

        /// <summary>
        /// The version of the policy currently applied to the device.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [System.Text.Json.Serialization.JsonConverter(typeof(NumberConverter<long?>))]
        public long? AppliedPolicyVersion { get; set; }

        /// <summary>
        /// The state of the policy currently applied to the device.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string AppliedState { get; set; }

        /// <summary>
        /// The resource name of the user that owns this device in the format enterprises/{enterpriseId}/users/{userId} set in devices.patch.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string UserName { get; set; }

        /// <summary>
        /// The owning user as an object, alongside the string UserName above.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public User User { get; set; }

        /// <summary>
        /// Ownership.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string Ownership { get; set; }

        /// <summary>
        /// The management mode of the device or profile.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string ManagementMode { get; set; }

        /// <summary>
        /// The API level of the Android platform version running on the device.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [System.Text.Json.Serialization.JsonConverter(typeof(NumberConverter<int?>))]
        public int? ApiLevel { get; set; }

        /// <summary>
        /// Recent memory related events. List should be sorted by createTime. Event type not included in list will be dropped.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public IList<MemoryEvent> MemoryEvents { get; set; }

        /// <summary>
        /// The memory related information.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public MemoryInfo MemoryInfo { get; set; }

        /// <summary>
        /// Device network info.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public NetworkInfo NetworkInfo { get; set; }

        /// <summary>
        /// Recent power management related event. List should be sorted by createTime. Event type not included in list will be dropped.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public IList<PowerManagementEvent> PowerManagementEvents { get; set; }

        /// <summary>
        /// Device Security Posture
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public SecurityPosture SecurityPosture { get; set; }

        /// <summary>
        /// Detailed software information.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public SoftwareInfo SoftwareInfo { get; set; }

        /// <summary>
        /// The appliedSettings related information.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public DeviceSettings DeviceSettings { get; set; }

        /// <summary>
        /// Detailed hardware information when hardware monitoring is enabled.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public HardwareInfo HardwareInfo { get; set; }

        /// <summary>
        /// Hardware status samples in chronological order when hardware monitoring is enabled.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public IList<HardwareStatus> HardwareStatusSamples { get; set; }

        /// <summary>
        /// The hash string is built by the base DeptHash walk over this object rather than a
        /// hand-written field list, so adding a property also adds it to the hash unless its name
        /// is in IgnoredProperties.
        /// </summary>
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            DeptHash(this, stringBuilder);
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Requires Name and AppliedPolicyName to be non-empty, and AppliedPolicyVersion to be
        /// present and not zero.
        /// </summary>
        internal sealed class Validator : AbstractValidator<GoogleDevicePubSubSample>
        {
            /// <summary>
            /// The constructor is private, so the shared Instance is the only way to get this
            /// validator.
            /// </summary>
            private Validator()
            {
                RuleFor(s => s.Name)
                    .NotNull().NotEmpty().WithName(nameof(GoogleDevicePubSubSample.Name));

                RuleFor(s => s.AppliedPolicyName)
                    .NotNull().NotEmpty().WithName(nameof(GoogleDevicePubSubSample.AppliedPolicyName));

                // NotEqual(0) rejects 0 but allows negative versions. NotNull rejects a missing
                // version.
                RuleFor(s => s.AppliedPolicyVersion)
                    .NotNull().NotEqual(0).WithName(nameof(GoogleDevicePubSubSample.AppliedPolicyVersion));
            }

            /// <summary>
            /// A single shared instance of this validator.
            /// </summary>
            internal static Validator Instance { get; } = new Validator();
        }
    }
}
