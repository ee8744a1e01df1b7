namespace LanvaRen.UEM.WorkflowEngine.Repositories
{
  using LanvaRen.UEM.WorkflowEngine.Models;
  using System;
  using System.Collections.Generic;
  using System.Threading.Tasks;

  /// <summary>
  /// Defines operations for retrieving and managing workflow status.
  /// </summary>
  public interface IWorkflowStepStatusRepository
  {
    /// <summary>
    /// Retrieves the current status of specified workflows.
    /// </summary>
    /// <param name="workflowUuids">The unique identifiers of the workflows.</param>
    Task<List<WorkflowStatusReportingModel>> GetWorkflowStatusAsync(ICollection<Guid> workflowUuids);

    /// <summary>
    /// Retrieves the current status of one or more workflow steps, based on their unique identifiers.
    /// </summary>
    /// <param name="stepUuids">The unique identifiers of the workflow steps.</param>
    Task<List<DeviceWorkflowStep>> GetWorkflowStepStatusesAsync(ICollection<Guid> stepUuids);
  }
}
