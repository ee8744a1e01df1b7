using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.DesiredStateManagement.Repository
{
    public interface ISeededResourcesRepository
    {
        /// <summary>
        /// Gets the seeded resources for given device.
        /// </summary>
        /// <param name="deviceState">The device state of the device entitlements.</param>
        /// <param name="cancellationToken">Triggered when the operation should be canceled.</param>
        /// <returns>The seeded resources for a device.</returns>
        Task<Dictionary<ResourceType, List<SeededResource>>> FetchSeededResourcesForTheDeviceAsync(DeviceStateEntity deviceState, CancellationToken cancellationToken);
    }
}
