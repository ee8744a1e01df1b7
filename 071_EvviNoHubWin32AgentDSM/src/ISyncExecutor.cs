/*
 * Declares running a sync over entitlements with device settings, flagged when reassignment
 * triggered it, returning a ResourcesResponse.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using System.Threading.Tasks;
using EvviNo.Hub.Device.Management.Models;

namespace EvviNo.Hub.Win32Agent.DSM
{
    public interface ISyncExecutor
    {
        Task<ResourcesResponse> ExecuteAsync(ResourcesResponse entitlements, DeviceSettings deviceSettings, bool isTriggeredByReassignment);
    }
}
