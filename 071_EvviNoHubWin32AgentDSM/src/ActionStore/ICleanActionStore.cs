/*
 * Declares cleanup of the action store for a device's settings, with an overload that also takes a
 * device state entity.
 */
using System.Threading.Tasks;
using EvviNo.Hub.Device.Management.Models;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;

namespace EvviNo.Hub.Win32Agent.DSM.ActionStore
{
    public interface ICleanActionStore
    {
        Task CleanAsync(DeviceSettings deviceSettings);
        Task CleanAsync(DeviceSettings deviceSettings, DeviceStateEntity deviceStateEntity);
    }
}
