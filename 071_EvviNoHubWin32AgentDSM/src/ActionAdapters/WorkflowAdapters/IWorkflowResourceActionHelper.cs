/*
 * Declares one asynchronous step that processes a workflow identified by its UUID and reports
 * success as a bool.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using System;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.DSM.ActionAdapters.WorkflowAdapters
{
    public interface IWorkflowResourceActionHelper
    {
        Task<bool> ProcessAsync(Guid workflowUuid);
    }
}
