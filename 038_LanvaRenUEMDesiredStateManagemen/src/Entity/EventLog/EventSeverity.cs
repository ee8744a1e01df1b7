/*
 * Severities where a lower number is more severe; for example, Warning or worse means a value <=
 * 5.
 */
#pragma warning disable CS1591

namespace LanvaRen.UEM.DesiredStateManagement.Entity.EventLog
{
    /// <summary>
    ///     Id of table: EventSeverity
    /// </summary>
    public enum EventSeverity
    {
        Emergency = 1,
        Alert = 2,
        Critical = 3,
        Error = 4,
        Warning = 5,
        Notice = 6,
        Information = 7,
        Debug = 8
    }
}
