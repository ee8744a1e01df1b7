using LanvaRen.UEM.TimeWindow.Entities;

namespace LanvaRen.UEM.TimeWindow.Extensions;

/// <summary>
/// Model extensions for converting various models to <see cref="TimeWindowStatus"/>
/// </summary>
public static class TimeWindowModelExtensions
{
    /// <summary>
    /// Converts <see cref="DeviceTimeWindow"/> Model to <see cref="TimeWindowStatus"/> with base values 
    /// and is assumed that the local Time window always marks it as <see cref="TimeWindowDeviceStatus.UpToDate"/>
    /// </summary>
    public static TimeWindowStatus ToTimeWindowStatus(this DeviceTimeWindow deviceTimeWindowModel)
    {
        // It is assumed that in STORE this TimeWindow will always be up-to-date.
        return new TimeWindowStatus
        {
            TimeWindowUuid = deviceTimeWindowModel.TimeWindowUuid,
            Version = deviceTimeWindowModel.Version,
            Status = TimeWindowDeviceStatus.UpToDate,
            LastUpdatedOn = deviceTimeWindowModel.LastUpdatedOn
        };
    }
}
