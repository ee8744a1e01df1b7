namespace VELVEREN.Win32.TaskScheduler.Interfaces
{
    /// <summary>
    /// The baseline scheduler, as the service registers and auto-loads it.
    /// </summary>
    public interface IBaselineScheduler
    {
    }
}
