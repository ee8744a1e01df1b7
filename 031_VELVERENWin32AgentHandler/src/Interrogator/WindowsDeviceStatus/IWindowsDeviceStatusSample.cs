namespace VELVEREN.Win32.AgentHandler.Interrogator.WindowsDeviceStatus
{
    /// <summary>
    /// Sample provider the SampleMessageFactory picks for its SampleType.
    /// </summary>
    public interface IWindowsDeviceStatusSample : IInterrogatorSample
    {
    }
}
