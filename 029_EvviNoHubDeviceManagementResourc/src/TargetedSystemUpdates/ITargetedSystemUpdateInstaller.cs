using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.Hub.DeviceManagementResources.TargetedSystemUpdates.Entities;

namespace EvviNo.Hub.DeviceManagementResources.TargetedSystemUpdates
{
    /// <summary>
    /// Queues targeted system updates for install, one result per request.
    /// </summary>
    public interface ITargetedSystemUpdateInstaller
    {
        Task<IEnumerable<TargetedSystemUpdateResult>> InstallTargetedSystemUpdateAsync(IEnumerable<TargetedSystemUpdateProcessingRequest> targetedSystemUpdateInstallRequests);
    }
}
