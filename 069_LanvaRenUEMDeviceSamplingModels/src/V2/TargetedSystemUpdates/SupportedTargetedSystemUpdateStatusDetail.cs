/*
 * Detail codes that go with a targeted update status, serialized as EnumMember strings by
 * Newtonsoft and through JsonStringEnumMemberConverter by System.Text.Json. Unknown is 0 and is
 * therefore the default.
 */
namespace LanvaRen.UEM.DeviceSampling.Models.V2.TargetedSystemUpdates
{
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(LanvaRen.UEM.Extensions.Json.JsonStringEnumMemberConverter<SupportedTargetedSystemUpdateStatusDetail>))]
    public enum SupportedTargetedSystemUpdateStatusDetail
    {
        [System.Runtime.Serialization.EnumMember(Value = "UNKNOWN")]
        Unknown = 0,

        /// <summary>
        /// None is 1 and separate from Unknown, so "no detail" and "detail not set" can be told
        /// apart.
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "NONE")]
        None = 1,

        [System.Runtime.Serialization.EnumMember(Value = "NETWORK_UNAVAILABLE")]
        NetworkUnavailable = 2,

        [System.Runtime.Serialization.EnumMember(Value = "URL_EXPIRED")]
        UrlExpired = 3,

        [System.Runtime.Serialization.EnumMember(Value = "NOT_APPLICABLE")]
        NotApplicable = 4,
    }
}
