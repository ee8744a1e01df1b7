using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.DesiredStateManagement.Services.ConflictResolution
{
    /// <summary>
    /// Implements methods to compute the desired resource state.
    /// </summary>
    public interface IConflictResolver
    {
        /// <summary>
        /// Computes the desired state from entitlements, overrides, current action state.
        /// </summary>
        /// <param name="userUuid">The user uuid.</param>
        /// <param name="deviceUuid">The device uuid.</param>
        /// <param name="tenantUuid">Tenant.</param>
        /// <param name="entitlements">Entitlements.</param>
        /// <param name="supportedTypes">Supported resource types.</param>
        /// <param name="overrides">Overrides.</param>
        /// <param name="cancellationToken">CancellationToken.</param>
        /// <returns>Desired Resource state.</returns>
        Task<IEnumerable<MutableDesiredResource>> ComputeDesiredResourceAsync(
            Guid userUuid,
            Guid deviceUuid,
            Guid tenantUuid,
            IEnumerable<Resource> entitlements,
            IEnumerable<ResourceType> supportedTypes,
            IEnumerable<OverrideModel> overrides,
            CancellationToken cancellationToken);
    }
}
