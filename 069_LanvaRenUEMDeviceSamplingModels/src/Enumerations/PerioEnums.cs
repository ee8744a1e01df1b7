/*
 * Declares five status and verdict enumerations that travel as upper-case strings rather than
 * numbers. Each type carries two converter attributes. Newtonsoft.Json's StringEnumConverter
 * writes the EnumMember value, so InProgress becomes "IN_PROGRESS". The JsonStringEnumMember alias
 * is really System.Text.Json's JsonConverterAttribute, and it names the shared
 * JsonStringEnumMemberConverter<T>. Every enum here starts with an UNKNOWN member at 0, so
 * default(T) and any field left unset read as Unknown.
 */
using System.Runtime.Serialization;

using LanvaRen.UEM.Extensions.Json;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using JsonStringEnumMemberAttribute = System.Text.Json.Serialization.JsonConverterAttribute;

namespace LanvaRen.UEM.DeviceSampling.Models.Enumerations
{
    /// <summary>
    /// Members are numbered implicitly from 0 to 6, so inserting one mid-list renumbers those after
    /// it: a member placed before Failed moves Failed from 5 to 6 and AgentSettingsDelivered from 6
    /// to 7, while the Newtonsoft string form stays the same because it comes from EnumMember.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    [JsonStringEnumMember(typeof(JsonStringEnumMemberConverter<FocusedEnrollmentStatus>))]
    public enum FocusedEnrollmentStatus
    {
        [EnumMember(Value = "UNKNOWN")]
        Unknown,

        [EnumMember(Value = "INITIATED")]
        Initiated,

        [EnumMember(Value = "IN_PROGRESS")]
        InProgress,

        [EnumMember(Value = "COMPLETED")]
        Completed,

        [EnumMember(Value = "TIMEOUT")]
        Timeout,

        [EnumMember(Value = "FAILED")]
        Failed,

        [EnumMember(Value = "AGENT_SETTINGS_DELIVERED")]
        AgentSettingsDelivered,
    }

    [JsonConverter(typeof(StringEnumConverter))]
    [JsonStringEnumMember(typeof(JsonStringEnumMemberConverter<OnboardingStatus>))]
    public enum OnboardingStatus
    {
        [EnumMember(Value = "UNKNOWN")]
        Unknown,

        [EnumMember(Value = "NOT_APPLICABLE")]
        NotApplicable,

        [EnumMember(Value = "IN_PROGRESS")]
        InProgress,

        [EnumMember(Value = "COMPLETED")]
        Completed,

        [EnumMember(Value = "FAILED")]
        Failed
    }

    /// <summary>
    /// The member names are already the upper-case wire strings, so each EnumMember value matches
    /// its name one for one.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    [JsonStringEnumMember
      (
       typeof(JsonStringEnumMemberConverter<PlayIntegrityRecognitionVerdict>)
      )]
    public enum PlayIntegrityRecognitionVerdict
    {
        [EnumMember(Value = "UNKNOWN")]
        UNKNOWN,

        [EnumMember(Value = "MEETS_BASIC_INTEGRITY")]
        MEETS_BASIC_INTEGRITY,

        [EnumMember(Value = "MEETS_DEVICE_INTEGRITY")]
        MEETS_DEVICE_INTEGRITY,

        [EnumMember(Value = "MEETS_STRONG_INTEGRITY")]
        MEETS_STRONG_INTEGRITY,

        [EnumMember(Value = "MEETS_VIRTUAL_INTEGRITY")]
        MEETS_VIRTUAL_INTEGRITY
    }

    [JsonConverter(typeof(StringEnumConverter))]
    [JsonStringEnumMember(typeof(JsonStringEnumMemberConverter<PrinterMediaSupplyStatus>))]
    public enum PrinterMediaSupplyStatus
    {
        [EnumMember(Value = "UNKNOWN")]
        Unknown,

        [EnumMember(Value = "LOW")]
        Low,

        [EnumMember(Value = "OK")]
        Ok,

        [EnumMember(Value = "OUT")]
        Out
    }

    [JsonConverter(typeof(StringEnumConverter))]
    [JsonStringEnumMember(typeof(JsonStringEnumMemberConverter<LicenseTypeEligibility>))]
    public enum LicenseTypeEligibility
    {
        [EnumMember(Value = "UNKNOWN")]
        Unknown,

        [EnumMember(Value = "REDEMPTION_CODE")]
        RedemptionCode,

        [EnumMember(Value = "USER_BASED_LICENSE")]
        UserBasedLicense,

        [EnumMember(Value = "DEVICE_BASED_LICENSE")]
        DeviceBasedLicense
    }
}
