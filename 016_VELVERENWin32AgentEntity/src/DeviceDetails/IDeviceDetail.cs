namespace VELVEREN.Win32.Agent.Entity.DeviceDetails
{
    /// <summary>
    /// The device's details as the agent reports them.
    /// </summary>
    public interface IDeviceDetail
    {
    }
}
