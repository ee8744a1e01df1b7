/*
 * Declares asynchronous workflow operations for a device. Workflows can be registered from a
 * definition, either by first fetching a config bundle or by registering and starting directly. A
 * single workflow can be restarted or deleted by its UUID, and all of a device's workflows can be
 * deleted at once.
 */
using System;
using System.Threading.Tasks;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.Win32Agent.Workflow.Entities;
using EvviNo.Hub.Win32Agent.Workflow;

namespace EvviNo.Hub.Win32Agent.DSM.ActionAdapters.WorkflowAdapters
{
    public interface IWorkflowActionsHelper
    {
        Task<bool> FetchConfigAndRegisterWorkflowsAsync(DeviceSettings deviceSettings, WorkflowDefinition definition, Guid configBundleId);
        Task<bool> RegisterAndStartWorkflowAsync(DeviceSettings deviceSettings, WorkflowDefinition definition);

        Task<bool> RestartWorkflowAsync(Guid workflowUuid, Guid deviceUuid);
        Task<bool> DeleteWorkflowAsync(Guid workflowUuid, Guid deviceUuid);
        /// <summary>
        /// Returns a plain Task, unlike the other members, so callers get no success flag from it.
        /// </summary>
        Task DeleteAllWorkflowsAsync(Guid deviceUuid);
    }
}
