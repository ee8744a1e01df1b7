/*
 * Contract to schedule workflows at an interval in hours that defaults to four, or to unschedule
 * them.
 */
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Workflow.Scheduler
{
    public interface IWorkflowSchedular
    {
        Task ScheduleAsync(int schedulerIntervalInHours = 4);

        Task UnscheduleAsync();
    }
}
