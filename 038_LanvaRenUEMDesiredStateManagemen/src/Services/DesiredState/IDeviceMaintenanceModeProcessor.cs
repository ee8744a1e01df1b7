/*
 * Declares filtering of a device's resource actions against its device state; it takes an IList
 * and returns a List, with an optional cancellation token.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;

namespace LanvaRen.UEM.DesiredStateManagement.Services.DesiredState
{
    public interface IDeviceMaintenanceModeProcessor
    {
        Task<List<ResourceAction>> FilterResourceActionsAsync(
            DeviceStateEntity deviceState,
            IList<ResourceAction> resourceActions,
            CancellationToken cancellationToken = default);
    }
}
