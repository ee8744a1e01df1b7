using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Model;

namespace Core.Provider
{
    /// <summary>
    /// Operations to fetch and persist job schedule
    /// </summary>
    public interface IWorkflowTriggerSchedulerProvider
    {
        /// <summary>
        /// Save Job Trigger Rules
        /// </summary>
        /// <param name="model">Instance of <see cref="WorkflowTriggerSchedulerModel"/></param>
        /// <returns>True if operation is successful</returns>
        Task<bool> SaveAsync(WorkflowTriggerSchedulerModel model);

        /// <summary>
        /// Fetch the data from the database
        /// </summary>
        /// <param name="workflowTriggerId">Workflow trigger identifier</param>
        /// <returns>The trigger rule for the identifier</returns>
        Task<WorkflowTriggerSchedulerModel> LoadAsync(long workflowTriggerId);

        /// <summary>
        /// Fetch all records in the database
        /// </summary>
        /// <returns>All trigger models</returns>
        Task<IEnumerable<WorkflowTriggerSchedulerModel>> LoadAllAsync();
    }
}
