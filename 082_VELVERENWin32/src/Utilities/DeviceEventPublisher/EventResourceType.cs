namespace VELVEREN.Win32.Utilities.DeviceEventPublisher
{
    /// <summary>
    /// Device Event Resource Type
    /// </summary>
    public enum EventResourceType
    {
        App,
        TargetedSystemUpdate
    }
}
