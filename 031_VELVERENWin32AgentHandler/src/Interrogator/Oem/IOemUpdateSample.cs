namespace VELVEREN.Win32.AgentHandler.Interrogator.Oem
{
    /// <summary>
    /// Sample provider the SampleMessageFactory picks for its SampleType.
    /// </summary>
    public interface IOemUpdateSample : IInterrogatorSample
    {
    }
}
