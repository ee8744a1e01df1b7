/*
 * Contract to schedule and unschedule workflow steps asynchronously.
 */
using System.Threading.Tasks;

namespace VELVEREN.Win32.TaskScheduler.Workflow
{
    public interface IWorkflowStepScheduler
    {
        Task ScheduleWorkflowStepsAsync();
        Task UnScheduleWorkflowStepsAsync();
    }
}
