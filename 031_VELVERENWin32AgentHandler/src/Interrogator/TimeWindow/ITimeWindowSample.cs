namespace VELVEREN.Win32.AgentHandler.Interrogator.TimeWindow
{
    /// <summary>
    /// Sample provider the SampleMessageFactory picks for its SampleType.
    /// </summary>
    public interface ITimeWindowSample : IInterrogatorSample
    {
    }
}
