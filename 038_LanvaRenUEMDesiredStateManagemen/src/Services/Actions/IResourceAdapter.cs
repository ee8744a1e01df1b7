using LanvaRen.UEM.DesiredStateManagement.Entity;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Actions
{
    /// <summary>
    /// Interface for adapting actions for each resource in a device-agnostic manner.
    /// </summary>
    public interface IResourceAdapter
    {
        /// <summary>
        /// Calls the device adapter and obtains the action results including ACK and execution status.
        /// </summary>
        /// <param name="resourceActions">The resource actions.</param>
        /// <param name="deviceUuid">The device uuid.</param>
        /// <param name="userUuid">The user uuid.</param>
        /// <param name="resourceMetadata">Metadata about resources.</param>
        /// <returns>The action results.</returns>
        Task<IReadOnlyCollection<ResourceActionResult>> ExecuteAsync(
            IReadOnlyCollection<ResourceAction> resourceActions,
            Guid deviceUuid,
            Guid userUuid,
            Dictionary<string, string> resourceMetadata);
    }
}
