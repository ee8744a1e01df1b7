/*
 * Supplies product entitlements as an already completed task holding an empty sequence, whatever
 * the request, so products contribute no entitlements through this class.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Entitlements
{
    public class ProductResourceEntitlement : IResourceEntitlement
    {
        public Task<IEnumerable<Entity.Entitlement>> GetEntitlementsAsync(DeviceEntitlementsRequest request)
        {
            return Task.FromResult(Enumerable.Empty<Entity.Entitlement>());
        }
    }
}
