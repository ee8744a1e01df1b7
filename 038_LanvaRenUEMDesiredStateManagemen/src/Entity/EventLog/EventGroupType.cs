/*
 * Event group ids starting at 1; 0 has no name, so an uninitialized field matches no group.
 */
#pragma warning disable CS1591

namespace LanvaRen.UEM.DesiredStateManagement.Entity.EventLog
{
    /// <summary>
    ///     Id of table: event_type_group.id
    /// </summary>
    public enum EventGroupType
    {
        All = 1,
        DeviceEvent = 2,
        ConsoleEvent = 3,
        CustomEvent = 4,
        SystemEvent = 5
    }
}
