/*
 * Declares the time window kinds, each tied by EnumMember to an upper-case string that a JSON
 * string enum converter can use as its name.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;
using LanvaRen.UEM.TimeWindow.Converters;

namespace LanvaRen.UEM.TimeWindow.Entities;

/// <summary>
/// Unknown is passed as the converter's constructor argument, and as value 0 it is also the enum's
/// default.
/// </summary>
[JsonConverter(typeof(FallbackStringEnumConverter<TimeWindowType>), TimeWindowType.Unknown)]
public enum TimeWindowType
{
    [EnumMember(Value = "UNKNOWN")]
    Unknown = 0,

    [EnumMember(Value = "BUSINESS_HOURS")]
    BusinessHours = 1,

    [EnumMember(Value = "MAINTENANCE_HOURS")]
    MaintenanceHours = 2
}
