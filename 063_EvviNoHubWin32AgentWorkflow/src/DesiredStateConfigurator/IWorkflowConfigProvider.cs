using EvviNo.Hub.Device.Management.Models;
using LanvaRen.UEM.WorkflowEngine.Entity;
using System;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Workflow.DesiredStateConfigurator
{
    /// <summary>
    /// Provides workflow configuration for a specific workflow.
    /// </summary>
    public interface IWorkflowConfigProvider
    {
        /// <summary>
        /// Provides the workflow configuration asynchronously.
        /// </summary>
        /// <param name="workflowUuid">The unique identifier of the workflow.</param>
        /// <param name="configBundleId">The unique identifier of the configuration bundle.</param>
        /// <param name="deviceSettings">The device settings.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        Task<WorkflowConfig> ProvideAsync(System.Guid workflowUuid, Guid configBundleId, DeviceSettings deviceSettings);
    }
}
