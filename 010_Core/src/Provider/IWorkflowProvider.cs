using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LanvaRen.UEM.WorkflowEngine;
using Core.Model;

namespace Core.Provider
{
    /// <summary>
    /// Read/Write/Delete operations on all workflows related info, this includes general information about the workflow and 
    /// individual steps that mae-up the workflow
    /// </summary>
    public interface IWorkflowProvider
    {
        /// <summary>
        /// Get all <see cref="WorkflowModel"/>
        /// </summary>
        /// <returns>List of <see cref="WorkflowModel"/> .</returns>
        Task<List<WorkflowModel>> GetAllAsync();

        /// <summary>
        /// Gets <see cref="WorkflowModel"/>  based on the workflow status
        /// </summary>
        /// <param name="workflowStatus"><see cref="WorkflowStatus"/> .</param>
        /// <returns> Collection of <see cref="WorkflowModel"/>.</returns>
        Task<List<WorkflowModel>> GetAllWorkflowsByStatusAsync(WorkflowStatus workflowStatus);

        /// <summary>
        /// Save collection of workflows, if a model with a matching <see cref="WorkflowModel.WorkflowUuid"/> exists it will be updated;
        /// </summary>
        /// <param name="workflowModels">The <see cref="WorkflowModel"/> collection to save</param>
        /// <returns>The number of models saved, will be zero if an exception occurs</returns>
        Task<int> AddAllAsync(IEnumerable<WorkflowModel> workflowModels);

        /// <summary>
        /// Updates collection of workflows.
        /// </summary>
        /// <param name="workflowModels">The <see cref="WorkflowModel"/> collection to save</param>
        /// <returns>The number of models updated</returns>
        Task<int> UpdateAsync(IEnumerable<WorkflowModel> workflowModels);

        /// <summary>
        /// Delete collection of workflows
        /// </summary>
        /// <param name="workflowModels">The <see cref="WorkflowModel"/> collection to delete</param>
        /// <returns>The number of models deleted</returns>
        Task<int> DeleteAsync(IEnumerable<WorkflowModel> workflowModels);

        /// <summary>
        /// Updates the in-progress steps of a matching <see cref="WorkflowModel"/> to the given <see cref="WorkflowStepStatus"/>
        /// </summary>
        /// <param name="workflowUuid">The Workflow identifier whose steps to update</param>
        /// <param name="deviceUuid">The Device.</param>
        /// <param name="workflowStepStatus">The <see cref="WorkflowStepStatus"/> to update the matching steps in this workflow</param>
        /// <returns>Returns true if there was a change</returns>
        Task<bool> UpdateInProgressStepsToStatus(Guid workflowUuid, Guid deviceUuid, WorkflowStepStatus workflowStepStatus);

        /// <summary>
        /// Get Step (and status) that are associated with the provided resources
        /// </summary>
        /// <param name="resources">List of resources user and/or device to find steps for</param>
        /// <returns>A List of steps and their current status</returns>
        Task<IReadOnlyCollection<WorkflowStepStatusesForResourceModel>> GetWorkflowStepsForResourcesAsync(IReadOnlyCollection<(Guid ResourceUuid, string Type)> resources);

        /// <summary>
        /// Gets the List of Workflow Steps with Status for the given resources types
        /// </summary>
        /// <param name="resourceTypes">List of resource types, to ignore: user, device etc.</param>
        /// <returns>Collection of Workflow steps with the given status.</returns>
        Task<IReadOnlyCollection<WorkflowStepStatusForResourceModel>> GetWorkflowStepsWithStatusForResourceTypesAsync(IEnumerable<string> resourceTypes);
    }
}
