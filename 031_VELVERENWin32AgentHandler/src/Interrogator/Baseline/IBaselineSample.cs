namespace VELVEREN.Win32.AgentHandler.Interrogator.Baseline
{
    /// <summary>
    /// Sample provider the SampleMessageFactory picks for its SampleType.
    /// </summary>
    public interface IBaselineSample : IInterrogatorSample
    {
    }
}
