namespace EvviNo.Hub.DeviceState
{
    /// <summary>
    /// A device state sensor of any value type, as the sensor segment lists them.
    /// </summary>
    public interface IDeviceStateSensorEntity
    {
    }
}
