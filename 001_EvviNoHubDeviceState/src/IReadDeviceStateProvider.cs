/*
 * Defines a batch read that returns device state entities for a list of device uuids. The read can
 * be limited to device context only and to the named segments given in segmentNames.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.Hub.Device.Management.Models;

namespace EvviNo.Hub.DeviceState
{
    public interface IReadDeviceStateProvider
    {
        Task<IReadOnlyList<DeviceStateEntity>> GetManyDevicesAsync(
            IReadOnlyList<Guid> deviceUuids,
            DeviceSettings deviceSettings,
            bool loadOnlyDeviceContext = false,
            params string[] segmentNames);
    }
}
