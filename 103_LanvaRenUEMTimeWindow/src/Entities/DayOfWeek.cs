/*
 * Days of the week with uppercase JSON names. The order starts at Sunday, matching
 * System.DayOfWeek numbering, which the weekly evaluator relies on when it casts.
 */
using System.Runtime.Serialization;

namespace LanvaRen.UEM.TimeWindow.Entities;

public enum DayOfWeek
{
    [EnumMember(Value = "SUNDAY")]
    Sunday,

    [EnumMember(Value = "MONDAY")]
    Monday,

    [EnumMember(Value = "TUESDAY")]
    Tuesday,

    [EnumMember(Value = "WEDNESDAY")]
    Wednesday,

    [EnumMember(Value = "THURSDAY")]
    Thursday,

    [EnumMember(Value = "FRIDAY")]
    Friday,

    [EnumMember(Value = "SATURDAY")]
    Saturday
}
