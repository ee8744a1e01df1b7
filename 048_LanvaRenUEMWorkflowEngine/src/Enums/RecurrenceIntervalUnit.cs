/*
 * Units for a recurrence interval, each paired with an upper-case EnumMember name such as SECONDS;
 * None comes last, so its value is 5, not 0.
 */
using System.Runtime.Serialization;

namespace LanvaRen.UEM.WorkflowEngine.Enums
{
    public enum RecurrenceIntervalUnit
    {
        [EnumMember(Value = "MILLISECONDS")]
        MilliSeconds,
        [EnumMember(Value = "SECONDS")]
        Seconds,
        [EnumMember(Value = "MINUTES")]
        Minutes,
        [EnumMember(Value = "HOUR")]
        Hour,
        [EnumMember(Value = "DAY")]
        Day,
        [EnumMember(Value = "NONE")]
        None
    }
}
