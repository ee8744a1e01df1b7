using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LanvaRen.UEM.WorkflowEngine.Models;

namespace Core.Provider
{
    /// <summary>
    /// Provider for WorkflowStatusReportingModel
    /// </summary>
    public interface IWorkflowStatusReportHistoryProvider
    {
        /// <summary>
        /// Convenience method to save many instances in one call
        /// </summary>
        /// <param name="models">Collection<see cref="WorkflowStatusReportingModel"/> instances</param>
        /// <returns>Returns true if the operations is successful</returns>
        Task<bool> SaveAsync(IList<WorkflowStatusReportingModel> models);

        /// <summary>
        /// Convenience method to load all instances that exist in the repository using the uuids
        /// </summary>
        /// <param name="workflowUuids">A list of workflow identifiers</param>
        /// <returns>A list of workflow status reporting instances that exist in the repository</returns>
        Task<IList<WorkflowStatusReportingModel>> LoadAsync(IReadOnlyList<Guid> workflowUuids);
    }
}
