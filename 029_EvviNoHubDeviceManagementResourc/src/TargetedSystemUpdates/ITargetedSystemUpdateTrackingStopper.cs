using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.Hub.DeviceManagementResources.TargetedSystemUpdates.Entities;

namespace EvviNo.Hub.DeviceManagementResources.TargetedSystemUpdates
{
    /// <summary>
    /// Stops tracking targeted system updates, one result per request.
    /// </summary>
    public interface ITargetedSystemUpdateTrackingStopper
    {
        Task<IEnumerable<TargetedSystemUpdateResult>> StopTrackingAsync(IEnumerable<TargetedSystemUpdateProcessingRequest> stopTrackingRequests);
    }
}
