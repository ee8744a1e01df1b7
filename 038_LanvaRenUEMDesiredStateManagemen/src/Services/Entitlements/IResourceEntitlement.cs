/*
 * Declares asynchronous retrieval of entitlements for one DeviceEntitlementsRequest, without a
 * cancellation token.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Entitlements
{
    public interface IResourceEntitlement
    {
        Task<IEnumerable<Entitlement>> GetEntitlementsAsync(DeviceEntitlementsRequest request);
    }
}
