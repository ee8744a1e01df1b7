/*
 * Contract for sending selective workflow status requests for one device.
 */
using LanvaRen.UEM.WorkflowEngine.Models;
using EvviNo.Hub.Win32Agent.Workflow.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;
using Core.Model;

namespace EvviNo.Hub.Win32Agent.Workflow.DesiredStateConfigurator
{
    public interface IWorkflowSampleProcessor
    {
        /// <summary>
        /// The statuses argument defaults to null, so callers may pass only the requests.
        /// </summary>
        Task SendSelectiveAsync(Guid deviceUuid, IEnumerable<WorkflowSelectiveStatusRequest> workflowSelectiveStatusRequests, IEnumerable<WorkflowStatusModel> workflowStatuses = null);
    }

}
