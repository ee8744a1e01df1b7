/*
 * Declares per-device workflow actions: start, resume by workflow state, and delete.
 */
using LanvaRen.UEM.WorkflowEngine.Entity;
using System;
using System.Threading.Tasks;

namespace LanvaRen.UEM.WorkflowEngine.Services
{
    public interface IWorkflowActionsProcessor
    {
        /// <summary>
        /// forceRestart has no default, so callers must choose it on each start.
        /// </summary>
        Task<bool> StartAsync(Guid workflowUuid, Guid deviceUuid, TriggerSource triggerSource, bool forceRestart);

        Task<bool> ResumeBlockedWorkflowAsync(Guid workflowUuid, Guid deviceUuid);

        Task<bool> ResumeFailedWorkflowAsync(Guid workflowUuid, Guid deviceUuid);

        Task<bool> ResumeInProgressWorkflowAsync(Guid workflowUuid, Guid deviceUuid);

        /// <summary>
        /// Takes a workflow object and the refactor flag rather than a workflow UUID.
        /// </summary>
        Task<bool> ResumeWorkflowAsync(Workflow workflow, Guid deviceUuid, bool workflowRefactorEnabled);

        Task<bool> DeleteWorkflowAsync(Guid workflowUuid, Guid deviceUuid);
    }
}
