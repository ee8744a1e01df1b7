using EvviNo.Hub.Win32Agent.Workflow.Entities;
using LanvaRen.UEM.WorkflowEngine.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Workflow.StepLogs
{
    public interface IHandleWorkflowStepLog
    {
        /// <summary>
        /// Send WorkflowStepLog
        /// </summary>
        Task<bool> SendWorkflowStepLogAsync(IReadOnlyCollection<WorkflowStatusReportingModel> workflowStatuses);

        /// <summary>
        /// Sends the workflow step logs asynchronously.
        /// </summary>
        /// <param name="statuses">The workflow statuses.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        Task<bool> SendWorkflowStepLogAsync(IReadOnlyCollection<WorkflowStatus> statuses);
    }
}
