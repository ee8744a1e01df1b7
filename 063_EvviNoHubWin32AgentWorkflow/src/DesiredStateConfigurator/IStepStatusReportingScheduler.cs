/*
 * Contract with one method that schedules reporting of workflow step statuses.
 */
using EvviNo.Hub.Win32Agent.Workflow.Scheduler;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Workflow.DesiredStateConfigurator
{
    public interface IStepStatusReportingScheduler
    {
        Task ScheduleStepStatusReporting();
    }
}
