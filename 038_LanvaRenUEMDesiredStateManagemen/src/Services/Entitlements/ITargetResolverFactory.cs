/*
 * Declares selection of an ITargetResolver from the device entitlements request.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Entitlements
{
    public interface ITargetResolverFactory
    {
        ITargetResolver GetInstance(DeviceEntitlementsRequest deviceEntitlementsRequest);
    }
}
