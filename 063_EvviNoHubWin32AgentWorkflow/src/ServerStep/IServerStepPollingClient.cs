using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using System;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Workflow.ServerStep
{
    /// <summary>
    /// Defines a contract for polling server steps.
    /// </summary>
    public interface IServerStepPollingClient
    {
        /// <summary>
        /// Retrieves the result of the server step polling operation asynchronously.
        /// </summary>
        /// <param name="workflowUuid">The unique identifier of the workflow.</param>
        /// <param name="deviceSettings">The device settings.</param>
        /// <param name="lastRefreshTime">The last refresh time of the workflow.</param>
        /// <returns>A <see cref="Result{ServerStepPollingResponseModel}"/> representing the result of the operation.</returns>
        Task<Result<ServerStepPollingResponseModel>> GetAsync(Guid workflowUuid, DeviceSettings deviceSettings, DateTimeOffset? lastRefreshTime);
    }
}
