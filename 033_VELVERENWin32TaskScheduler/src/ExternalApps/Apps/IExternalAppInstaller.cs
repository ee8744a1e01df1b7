/*
 * Contract for an external app installer: its event key, its install step, and its recurrence and
 * interval.
 */
using VELVEREN.Win32.Agent.Entity.TimerThread;
using System.Threading.Tasks;

namespace VELVEREN.Win32.TaskScheduler.ExternalApps.Apps
{
    public interface IExternalAppInstaller
    {
        EventKey EventKey { get; }
        Task InstallAsync();
        Task<(Recurrence recurrence, int interval)> GetRecurrenceIntervalAsync();
    }
}
