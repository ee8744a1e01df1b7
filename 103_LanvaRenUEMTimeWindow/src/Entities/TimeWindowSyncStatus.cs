using LanvaRen.UEM.TimeWindow.Converters;
using Newtonsoft.Json;
using System.Runtime.Serialization;


namespace LanvaRen.UEM.TimeWindow.Entities;

/// <summary>
/// Sync status of Time Window represented as the state between Target and Source
/// </summary>
[JsonConverter(typeof(FallbackStringEnumConverter<TimeWindowSyncStatus>), TimeWindowSyncStatus.Unknown)]
public enum TimeWindowSyncStatus
{
    [EnumMember(Value = "UNKNOWN")]
    Unknown,

    [EnumMember(Value = "UNCHANGED")]
    Unchanged,

    [EnumMember(Value = "ADDED")]
    Added,

    [EnumMember(Value = "UPDATED")]
    Updated,

    [EnumMember(Value = "REMOVED")]
    Removed
}
