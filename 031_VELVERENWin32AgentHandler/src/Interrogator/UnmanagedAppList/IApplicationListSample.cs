namespace VELVEREN.Win32.AgentHandler.Interrogator.UnmanagedAppList
{
    /// <summary>
    /// Sample provider the SampleMessageFactory picks for its SampleType.
    /// </summary>
    public interface IApplicationListSample : IInterrogatorSample
    {
    }
}
