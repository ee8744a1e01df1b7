/*
 * Contract to stop workflow and Dsm schedules, and to reset both.
 */
using System.Threading.Tasks;

namespace VELVEREN.Win32.TaskScheduler.Orchestrator
{
    public interface IDsmOrchestrator
    {
        void StopWorkflowAndDsmSchedules();
        Task ResetDsmAndWorkflowAsync();
    }
}
