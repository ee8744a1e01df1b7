using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LanvaRen.UEM.WorkflowEngine;
using LanvaRen.UEM.WorkflowEngine.Enums;
using Core.Model;

namespace Core.Provider
{
    /// <summary>
    /// Read/Write/Delete operations on all workflows related info, this includes general information about the workflow and 
    /// individual steps that make-up the workflow
    /// </summary>
    public interface IWorkflowStatusProvider
    {
        /// <summary>
        /// Get All Workflow Status
        /// </summary>
        /// <returns>Returns the status of all the workflows</returns>
        Task<List<WorkflowStatusModel>> GetAllWorkflowStatusAsync();

        /// <summary>
        /// Get Workflow Status For Given Workflow Uuid
        /// </summary>
        /// <param name="workflowUuid">Workflow Uuid</param>
        /// <returns>Returns the workflow status for the given workflow uuid</returns>
        Task<WorkflowStatusModel> GetWorkflowStatusAsync(Guid workflowUuid);

        /// <summary>
        /// Clear Status Info For Step
        /// </summary>
        /// <param name="productCode">Product Code</param>
        /// <param name="workflowStatus">Workflow Status</param>
        /// <param name="workflowStepStatusCode">Workflow Step Status Code</param>
        /// <param name="resource">Resource, user default is to apply to workflow for all resources</param>
        /// <returns>Task</returns>
        Task ClearStepStatusInfoAsync(string productCode, WorkflowStatus workflowStatus, WorkflowStepStatusCode workflowStepStatusCode, string resource = null);

        /// <summary>
        /// To update reportedAt property of the workflow status
        /// </summary>
        /// <param name="workflowUuids">List of workflow uuids</param>
        /// <param name="stepUuids">List of step uuids</param>
        /// <param name="reportedAt">reported timestamp</param>
        Task UpdateReportedAtAsync(IEnumerable<string> workflowUuids, IEnumerable<string> stepUuids, DateTime reportedAt);

        /// <summary>
        /// Update step status info
        /// </summary>
        /// <param name="stepNames">steps to update status info for</param>
        /// <param name="statusInfo">status info to update</param>
        /// <returns>Task</returns>
        Task UpdateStepStatusInfoAsync(IEnumerable<string> stepNames, string statusInfo);
    }
}
