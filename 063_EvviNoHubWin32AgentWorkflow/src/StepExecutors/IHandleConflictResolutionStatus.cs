using EvviNo.Hub.Win32Agent.Workflow.Entities;
using LanvaRen.UEM.WorkflowEngine.Entity;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Workflow.StepExecutors
{
    /// <summary>
    /// Interface that handles the Conflict Resolution Status
    /// </summary>
    public interface IHandleConflictResolutionStatus
    {
        /// <summary>
        /// Generate execution information based on step type.
        /// </summary>
        /// <param name="feedbackEntity">Feedback entity received from DSM or Server.</param>
        /// <param name="version">Contains version of the payload.</param>
        /// <returns>StepExecutionInfo containing the details of app that resulted in conflict.  </returns>
        Task<StepExecutionInfo> GenerateStepExecutionInfoAsync(WorkflowFeedbackEntity feedbackEntity, string version);
    }
}
