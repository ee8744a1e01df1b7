/*
 * Contract for reporting workflow status samples for one device, either selective or full; each
 * call returns the HTTP status code of the report.
 */
using LanvaRen.UEM.WorkflowEngine.Models;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Workflow.DesiredStateConfigurator
{
    public interface IWorkflowSampleReporter
    {
        Task<HttpStatusCode> ReportWorkflowSelectiveSampleAsync(Guid deviceUuid, IReadOnlyCollection<WorkflowStatusReportingModel> workflowStatuses);

        Task<HttpStatusCode> ReportWorkflowFullSampleAsync(Guid deviceUuid, IReadOnlyCollection<WorkflowStatusReportingModel> workflowStatuses);
    }

}
