/*
 * Declares the engine's public surface: registering a workflow, and starting, restarting,
 * resuming, deleting or triggering workflows for a device.
 */
using LanvaRen.UEM.WorkflowEngine.Entity;
using Task = System.Threading.Tasks.Task;
using System;
using System.Threading.Tasks;

namespace LanvaRen.UEM.WorkflowEngine.Interfaces
{
    public interface IWorkflowEngine
    {
        Task<bool> RegisterWorkflowAsync(WorkflowRequest workflowRequest);

        Task<bool> StartWorkflowAsync(Guid workflowUuid, Guid deviceUuid);

        /// <summary>
        /// Overload that also takes the trigger source; the shorter overload omits it.
        /// </summary>
        Task<bool> StartWorkflowAsync(Guid workflowUuid, Guid deviceUuid, TriggerSource triggerSource);

        Task TriggerAllWorkflowsForEventAsync(TriggerEvent triggerEvent, Guid deviceUuid);

        Task<bool> RestartWorkflowAsync(Guid workflowUuid, Guid deviceUuid);

        Task<bool> DeleteWorkflowAsync(Guid workflowUuid, Guid deviceUuid);

        Task<bool> ResumeBlockedWorkflowAsync(Guid workflowUuid, Guid deviceUuid);

        Task<bool> ResumeFailedWorkflowAsync(Guid workflowUuid, Guid deviceUuid);

        Task<bool> ResumeInProgressWorkflowAsync(Guid workflowUuid, Guid deviceUuid);

        /// <summary>
        /// Unlike the other resume methods, takes the workflow object and the refactor flag instead
        /// of a workflow UUID.
        /// </summary>
        Task<bool> ResumeWorkflowAsync(Workflow workflow, Guid deviceUuid, bool workflowRefactorEnabled);
    }
}
