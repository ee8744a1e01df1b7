namespace VELVEREN.Win32.AgentHandler.Interrogator.WindowsSecurityInformation
{
    /// <summary>
    /// Sample provider the SampleMessageFactory picks for its SampleType.
    /// </summary>
    public interface IWindowsSecurityInformationSample : IInterrogatorSample
    {
    }
}
