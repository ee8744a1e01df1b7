/*
 * Supplies application entitlements for a device request by handing the request straight to the
 * entitlement repository and returning its sequence without filtering or reshaping it;
 * ConfigureAwait(false) keeps the continuation off any captured context.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Repository;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Entitlements
{
    public sealed class AppsResourceEntitlement : IResourceEntitlement
    {
        private readonly IEntitlementRepository entitlementRepository;
        public AppsResourceEntitlement(IEntitlementRepository entitlementRepository)
        {
            this.entitlementRepository = entitlementRepository;
        }

        public async Task<IEnumerable<Entitlement>> GetEntitlementsAsync(DeviceEntitlementsRequest request)
        {
            return await entitlementRepository.GetApplicationEntitlementsAsync(request).ConfigureAwait(false);
        }
    }
}
