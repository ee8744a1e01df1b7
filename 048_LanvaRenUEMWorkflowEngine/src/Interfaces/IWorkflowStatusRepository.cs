/*
 * Declares persistence of per-device workflow and step statuses: reads by workflow, step or
 * status, upserts, and a full delete by workflow UUID.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanvaRen.UEM.WorkflowEngine.Interfaces
{
    public interface IWorkflowStatusRepository
    {
        Task<IReadOnlyList<DeviceWorkflowStep>> GetWorkflowStepsStatusesAsync(Guid workflowUuid, Guid deviceUuid, string scope = null);

        /// <summary>
        /// Batch read by step UUIDs within one context identifier.
        /// </summary>
        Task<IReadOnlyList<DeviceWorkflowStep>> GetWorkflowStepsStatusesAsync(IEnumerable<Guid> stepUuids, Guid contextIdentifier);

        Task<DeviceWorkflowStep> GetWorkflowStepStatusAsync(Guid stepUuid, Guid contextIdentifier);

        /// <summary>
        /// Narrows a workflow's steps on one device to a single status.
        /// </summary>
        Task<IReadOnlyList<DeviceWorkflowStep>> GetWorkflowStepsByStatusAsync(Guid workflowUuid, Guid deviceUuid, WorkflowStepStatus workflowStepStatus);

        /// <summary>
        /// Determines whether all steps are either not started or completed.
        /// </summary>
        /// <param name="workflowUuid">The workflow UUID.</param>
        /// <param name="contextIdentifier">The device UUID.</param>
        /// <param name="scope">The scope UUID.</param>
        Task<bool> CheckAllStepsInExecutionCompletedAsync(Guid workflowUuid, Guid contextIdentifier, string scope = null);

        Task<DeviceWorkflow> GetWorkflowStatusAsync(Guid workflowUuid, Guid deviceUuid);

        Task<bool> AddOrUpdateWorkflowStatusAsync(DeviceWorkflow deviceWorkflowStatus);

        /// <summary>
        /// Takes a list so several step statuses are written in one call.
        /// </summary>
        Task<bool> AddOrUpdateWorkflowStepStatusAsync(IReadOnlyList<DeviceWorkflowStep> deviceWorkflowStepStatuses);

        /// <summary>
        /// Takes only the workflow UUID, with no device, unlike the other operations.
        /// </summary>
        Task<bool> DeleteFullWorkflowStatusAsync(Guid workflowUuid);
    }
}
