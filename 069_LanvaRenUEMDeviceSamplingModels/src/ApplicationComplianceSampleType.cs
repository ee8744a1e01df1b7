using System.Runtime.Serialization;
using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json.Converters;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    /// <summary>
    /// Describes what an on-device application compliance sample reports.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<ApplicationComplianceSampleType>))]
    public enum ApplicationComplianceSampleType
    {
        [EnumMember(Value = "UNKNOWN")]
        Unknown = 0,
        [EnumMember(Value = "EVALUATION")]
        Evaluation = 1,
        [EnumMember(Value = "ACTION")]
        Action = 2
    }
}
