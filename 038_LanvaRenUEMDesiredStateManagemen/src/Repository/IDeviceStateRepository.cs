/*
 * Reads a device's state with its numeric id and writes back named segments of that state.
 */
using System;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;

namespace LanvaRen.UEM.DesiredStateManagement.Repository
{
    public interface IDeviceStateRepository
    {
        Task<(int Id, DeviceStateEntity DeviceStateEntity)> GetDeviceStateAsync(System.Guid deviceUuid);
        /// <summary>
        /// Segment names are passed as a params array.
        /// </summary>
        Task UpdateDeviceStateSegmentsAsync(DeviceStateEntity deviceStateEntity, int deviceId, params string[] segmentNames);
    }
}
