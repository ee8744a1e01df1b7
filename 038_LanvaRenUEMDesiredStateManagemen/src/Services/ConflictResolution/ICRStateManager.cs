using System;
using System.Collections.Generic;
using System.Threading;
using LanvaRen.UEM.DesiredStateManagement.Entity;

namespace LanvaRen.UEM.DesiredStateManagement.Services.ConflictResolution
{
    using System.Threading.Tasks;

    /// <summary>
    /// Interface to handle conflict state actions.
    /// </summary>
    public interface ICRStateManager
    {
        /// <summary>
        /// Clears the conflict resolution state.
        /// </summary>
        /// <param name="userUuid">User Uuid</param>
        /// <param name="deviceUuid">Device Uuid</param>
        /// <param name="tenantUuid">Tenant Uuid</param>
        /// <param name="resourceTypes">The resource types getting updated.</param>
        /// <param name="cancellationToken">Cancelation token passed by the calling method</param>
        /// <returns></returns>
        Task ClearCRStateAsync(Guid userUuid, Guid deviceUuid, Guid tenantUuid, IEnumerable<ResourceType> resourceTypes, CancellationToken cancellationToken);

    }
}
