using System.Runtime.Serialization;
using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json.Converters;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    /// <summary>
    /// Action taken by an on-device compliance policy.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<ComplianceActionType>))]
    public enum ComplianceActionType
    {
        [EnumMember(Value = "UNKNOWN")]
        Unknown = 0,
        [EnumMember(Value = "NOTIFY")]
        Notify = 1,
        [EnumMember(Value = "BLOCK")]
        Block = 2,
        [EnumMember(Value = "WIPE")]
        Wipe = 3
    }
}
