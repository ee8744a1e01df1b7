using LanvaRen.UEM.DesiredStateManagement.Entity;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Actions
{
    /// <summary>
    /// Interface for executing a resource action
    /// </summary>
    public interface IResourceActionExecutor
    {
        /// <summary>
        /// Calls the device adapter and obtains the action results including ACK and execution status for a resource action
        /// This interface allows to execute action with any <see cref="IResourceAdapter"/>
        /// </summary>
        /// <param name="resourceActions">Resource Actions</param>
        /// <param name="deviceUuid">Device Uuid</param>
        /// <param name="userUuid">User Uuid</param>
        /// <param name="resourceMetadata"></param>
        /// <returns>Action Result</returns>
        Task<IReadOnlyCollection<ResourceActionResult>> ExecuteAsync(IReadOnlyCollection<ResourceAction> resourceActions,
                                                                    Guid deviceUuid,
                                                                    Guid userUuid,
                                                                    Dictionary<string, string> resourceMetadata);
    }
}
