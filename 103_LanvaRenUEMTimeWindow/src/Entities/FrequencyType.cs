/*
 * Schedule frequency, written as uppercase strings. A string or null that fails to parse reads as
 * Unknown. Monthly has no schedule subtype, so the evaluator never matches it.
 */
using LanvaRen.UEM.TimeWindow.Converters;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.TimeWindow.Entities;

/// <summary>
/// Type of schedule frequency
/// </summary>
[JsonConverter(typeof(FallbackStringEnumConverter<FrequencyType>), FrequencyType.Unknown)]
public enum FrequencyType
{
    [EnumMember(Value = "UNKNOWN")]
    Unknown,

    [EnumMember(Value = "ONCE")]
    Once,

    [EnumMember(Value ="DAILY")]
    Daily,

    [EnumMember(Value ="WEEKLY")]
    Weekly,

    [EnumMember(Value ="MONTHLY")]
    Monthly
}
