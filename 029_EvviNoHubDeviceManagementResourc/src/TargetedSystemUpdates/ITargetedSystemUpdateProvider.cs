using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.Hub.HubApi.TargetedUpdates;

namespace EvviNo.Hub.DeviceManagementResources.TargetedSystemUpdates
{
    /// <summary>
    /// Gives the targeted system updates the update agent knows of.
    /// </summary>
    public interface ITargetedSystemUpdateProvider
    {
        Task<IEnumerable<TargetedSystemUpdateData>> GetTargetedSystemUpdatesAsync();
    }
}
