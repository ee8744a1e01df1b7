namespace VELVEREN.Win32.AgentHandler.Interrogator
{
    /// <summary>
    /// Sample provider the SampleMessageFactory picks for its SampleType.
    /// </summary>
    public interface IIntelEmaSample : IInterrogatorSample
    {
    }
}
