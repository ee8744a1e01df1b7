/*
 * Fetches a device's time-window entitlements by handing the request unchanged to the entitlement
 * repository and returning its result without filtering.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Repository;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Entitlements
{
    /// <summary>
    /// Resource entitlement implementation for Timewindow
    /// </summary>
    public sealed class TimeWindowResourceEntitlement : IResourceEntitlement
    {
        private readonly IEntitlementRepository entitlementRepository;

        public TimeWindowResourceEntitlement(IEntitlementRepository entitlementRepository)
        {
            this.entitlementRepository = entitlementRepository;
        }

        public async Task<IEnumerable<Entity.Entitlement>> GetEntitlementsAsync(DeviceEntitlementsRequest request)
        {
            // ConfigureAwait(false) lets the continuation run without the captured context;
            // failures from the repository reach the caller unchanged.
            return await entitlementRepository.GetTimeWindowEntitlementsAsync(request).ConfigureAwait(false);
        }
    }
}
