/*
 * Declares four parameterless asynchronous operations for scheduling and unscheduling DSM sync
 * work.
 */
using System.Threading.Tasks;

namespace VELVEREN.Win32.TaskScheduler.Dsm
{
    public interface IDsmScheduler
    {
        Task ScheduleAsync();
        Task SchedulePostEnrollmentAsync();
        Task ScheduleImmediateOnceOnlyDsmSyncAsync();
        Task UnscheduleAsync();
    }
}
