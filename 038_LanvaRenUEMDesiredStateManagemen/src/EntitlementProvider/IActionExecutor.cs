using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity;

namespace LanvaRen.UEM.DesiredStateManagement.EntitlementProvider
{
    /// <summary>
    /// Define action executor contract which executes action and returns device overides.
    /// </summary>
    public interface IActionExecutor
    {
        /// <summary>
        /// Get device overrides by executing the usecase where actions for DSM is required.
        /// </summary>
        /// <param name="userUuid">User uuid.</param>
        /// <param name="deviceUuid">Device uuid.</param>
        /// <param name="typeofResources">The resource types for entitlement.</param>
        /// <returns>Collection of device overrides.</returns>
        Task<IReadOnlyCollection<DeviceOverride>> GetOverridesAsync(
            Guid userUuid,
            Guid deviceUuid,
            IEnumerable<ResourceType> typeofResources);
    }
}
