namespace VELVEREN.Win32.TaskScheduler.ProfileMigrationScheduler
{
    /// <summary>
    /// The profile status migration scheduler, as the service registers and auto-loads it.
    /// </summary>
    public interface IProfileStatusMigrationScheduler
    {
    }
}
