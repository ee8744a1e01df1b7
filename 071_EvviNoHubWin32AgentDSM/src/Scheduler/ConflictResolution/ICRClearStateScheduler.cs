/*
 * Declares asynchronous scheduling and unscheduling of a CR clear-state task.
 */
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.DSM.Scheduler.ConflictResolution
{
    public interface ICRClearStateScheduler
    {
        Task ScheduleCRClearStateTaskAsync();

        Task UnscheduleCRClearStateTaskAsync();
    }
}
