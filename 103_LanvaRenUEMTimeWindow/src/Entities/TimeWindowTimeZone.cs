/*
 * Chooses whether schedule dates and times are read as device-local wall time or as UTC. The
 * evaluator treats every value other than Local, including Unknown, as UTC.
 */
using LanvaRen.UEM.TimeWindow.Converters;
using Newtonsoft.Json;
using System.Runtime.Serialization;


namespace LanvaRen.UEM.TimeWindow.Entities;

/// <summary>
/// Type of Time Window Time Zone
/// </summary>
[JsonConverter(typeof(FallbackStringEnumConverter<TimeWindowTimeZone>), TimeWindowTimeZone.Unknown)]
public enum TimeWindowTimeZone
{
    [EnumMember(Value = "UNKNOWN")]
    Unknown,

    [EnumMember(Value = "LOCAL")] 
    Local,

    [EnumMember(Value = "SERVER")] 
    Server
}
