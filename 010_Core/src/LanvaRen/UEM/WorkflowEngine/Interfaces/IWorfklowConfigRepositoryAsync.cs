using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using LanvaRen.UEM.WorkflowEngine.Entity;

namespace LanvaRen.UEM.WorkflowEngine.Interfaces
{
    /// <summary>
    /// Workflow config repository for the host provider.
    /// </summary>
    public interface IWorfklowConfigRepositoryAsync : IWorfklowConfigRepository
    {
        /// <summary>
        /// The None trigger type is the default filter value; what it selects is up to the
        /// implementation.
        /// </summary>
        Task<IEnumerable<WorkflowConfig>> LoadAllConfigAsync(TriggerType triggerType = TriggerType.None);
        Task<WorkflowConfig> LoadWorkflowConfigAsync(Guid workflowUuid);
        Task<bool> DeleteWorkflowConfigAsync(Guid workflowUuid);
        Task<bool> SaveWorkflowConfigAsync(WorkflowConfig workflowConfig);
        /// <summary>
        /// Saves the whole list with one call and reports a single result for the batch.
        /// </summary>
        Task<bool> SaveAllWorkflowConfigAsync(IList<WorkflowConfig> workflowConfigs);
    }
}
