/*
 * Resource kinds with uppercase JSON names. A string or null that fails to parse deserializes as
 * Unknown instead of throwing.
 */
using LanvaRen.UEM.TimeWindow.Converters;
using Newtonsoft.Json;
using System.Runtime.Serialization;


namespace LanvaRen.UEM.TimeWindow.Entities;

/// <summary>
/// Time Window Resource Type
/// </summary>
[JsonConverter(typeof(FallbackStringEnumConverter<ResourceType>), ResourceType.Unknown)]
public enum ResourceType
{
    [EnumMember(Value = "UNKNOWN")]
    Unknown,

    [EnumMember(Value = "WORKFLOW")]
    Workflow,

    [EnumMember(Value = "TIME_WINDOW")]
    TimeWindow
}
