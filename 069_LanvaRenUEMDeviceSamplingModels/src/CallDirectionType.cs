using System.Runtime.Serialization;
using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json.Converters;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    /// <summary>
    /// Describes possible call directions, numbered like SmsDirectionType.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<CallDirectionType>))]
    public enum CallDirectionType
    {
        [EnumMember(Value = "OUTBOUND")]
        Outbound = 0,
        [EnumMember(Value = "INBOUND")]
        Inbound = 1,
        [EnumMember(Value = "UNKNOWN")]
        Unknown = 2
    }
}
