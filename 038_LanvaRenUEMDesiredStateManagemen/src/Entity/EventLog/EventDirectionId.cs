#pragma warning disable CS1591

namespace LanvaRen.UEM.DesiredStateManagement.Entity.EventLog
{
    /// <summary>
    ///     Id of table: event_direction.id
    /// </summary>
    public enum EventDirectionId
    {
        DeviceToServer = 1,
        ServerToDevice = 2
    }
}
