using System;
using System.Threading.Tasks;

namespace LanvaRen.UEM.WorkflowEngine.Interfaces
{
  /// <summary>
  /// The workflow repository
  /// </summary>
  public interface IWorkflowRepository
  {
    /// <summary>
    /// Gets a workflow.
    /// </summary>
    /// <param name="workflowUuid">The workflow UUID.</param>
    Task<Workflow> GetWorkflowAsync(Guid workflowUuid);

    /// <summary>
    /// Save a workflow.
    /// </summary>
    /// <param name="workflow">The workflow.</param>
    Task<bool> SaveWorkflowAsync(Workflow workflow);

    /// <summary>
    /// Deletes a workflow.
    /// </summary>
    /// <param name="workflowUuid">The workflow UUID.</param>
    Task<bool> DeleteWorkflowAsync(Guid workflowUuid);
  }
}
