/*
 * Declares sending step statuses for a device and building a status report from current and
 * previous statuses.
 */
using LanvaRen.UEM.WorkflowEngine.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanvaRen.UEM.WorkflowEngine.Interfaces
{
    public interface IWorkflowStatusReporter
    {
        Task ReportWorkflowStepStatusAsync(Guid deviceUuid, IReadOnlyCollection<WorkflowStatusReportingModel> workflowStatuses);

        /// <summary>
        /// shouldIncludeAllSteps defaults to true when callers omit it.
        /// </summary>
        IReadOnlyList<WorkflowStatusReportingModel> CreateWorkflowStatusReport(IReadOnlyList<WorkflowStatusReportingModel> currentStatuses, IReadOnlyList<WorkflowStatusReportingModel> previousStatuses, bool shouldIncludeAllSteps = true);
    }
}
