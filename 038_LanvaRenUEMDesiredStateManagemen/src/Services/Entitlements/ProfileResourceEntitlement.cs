/*
 * Fetches a device's profile entitlements by passing the request straight to the entitlement
 * repository, adding no filtering or mapping of its own.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Repository;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Entitlements
{
    /// <summary>
    /// Resource entitlement implementation for Profile
    /// </summary>
    public sealed class ProfileResourceEntitlement : IResourceEntitlement
    {
        private readonly IEntitlementRepository entitlementRepository;

        public ProfileResourceEntitlement(IEntitlementRepository entitlementRepository)
        {
            this.entitlementRepository = entitlementRepository;
        }

        public async Task<IEnumerable<Entity.Entitlement>> GetEntitlementsAsync(DeviceEntitlementsRequest request)
        {
            // The repository's result is returned as is, and any exception from it propagates to
            // the caller unchanged.
            return await entitlementRepository.GetProfileEntitlementsAsync(request).ConfigureAwait(false);
        }
    }
}
