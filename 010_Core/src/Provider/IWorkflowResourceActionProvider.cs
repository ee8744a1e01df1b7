using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Model;

namespace Core.Provider
{
    /// <summary>
    /// Series of operations to persist workflow step action
    /// </summary>
    public interface IWorkflowResourceActionProvider
    {
        /// <summary>
        /// Save the collection of Workflow Resource Action
        /// </summary>
        /// <param name="workflowResourceActions">List of WorkflowResourceAction to save</param>
        /// <returns>Return true if save is successful</returns>
        Task<bool> AddOrUpdateResourceActionsAsync(List<WorkflowResourceActionModel> workflowResourceActions);

        /// <summary>
        /// To delete Collection of Workflow Resource Actions
        /// </summary>
        /// <param name="workflowUuid">Id of the Workflow</param>
        /// <returns>Return true if delete is succefull</returns>
        Task<bool> DeleteResourceActionsAsync(Guid workflowUuid);

        /// <summary>
        /// To delete Collection of Workflow Resource Actions By Resource Id
        /// </summary>
        /// <param name="resourceId">Id of the Resource</param>
        /// <returns>Return true if delete is successful</returns>
        Task<bool> DeleteResourceActionsAsync(string resourceId);

        /// <summary>
        /// To Get All Resource Actions
        /// </summary>
        /// <param name="workflowUuid">Id of the Workflow</param>
        /// <returns>List of Workflow Resource Actions</returns>
        Task<List<WorkflowResourceActionModel>> GetAllResourceActionsAsync(Guid workflowUuid);

        /// <summary>
        /// To Get All Resource Actions By Resource Id
        /// </summary>
        /// <param name="resourceId">Id of the Resource</param>
        /// <returns>List of Workflow Resource Actions</returns>
        Task<List<WorkflowResourceActionModel>> GetAllResourceActionsAsync(string resourceId);
    }
}
