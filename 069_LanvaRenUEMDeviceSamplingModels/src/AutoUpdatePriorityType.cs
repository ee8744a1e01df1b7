using System.Runtime.Serialization;
using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json.Converters;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    /// <summary>
    /// Auto update priority of an application.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<AutoUpdatePriorityType>))]
    public enum AutoUpdatePriorityType
    {
        [EnumMember(Value = "UNKNOWN")]
        Unknown = 0,
        [EnumMember(Value = "DEFAULT")]
        Default = 1,
        [EnumMember(Value = "HIGH_PRIORITY")]
        HighPriority = 2,
        [EnumMember(Value = "POSTPONED")]
        Postponed = 3
    }
}
