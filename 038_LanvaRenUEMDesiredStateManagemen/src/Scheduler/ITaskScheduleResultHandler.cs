/*
 * Receives a finished scheduled task's execution result for follow-up processing, with
 * cancellation support.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity.Scheduler;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.DesiredStateManagement.Scheduler
{
    public interface ITaskScheduleResultHandler
    {
        Task HandleTaskScheduleResultAsync(TaskSchedulerExecutionResult result, CancellationToken cancellationToken);
    }
}
