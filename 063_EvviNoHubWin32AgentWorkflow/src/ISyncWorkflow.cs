using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.Workflow.Entities;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Workflow
{
    /// <summary>
    /// Provides methods for synchronizing workflows.
    /// </summary>
    public interface ISyncWorkflow
    {
        /// <summary>
        /// Synchronizes the workflow asynchronously based on the provided device settings.
        /// </summary>
        /// <param name="deviceSettings">The device settings.</param>
        /// <returns>A task representing the asynchronous operation, containing the result of the synchronization.</returns>
        Task<Result<Resources>> SyncWorkflowAsync(DeviceSettings deviceSettings);
    }
}
