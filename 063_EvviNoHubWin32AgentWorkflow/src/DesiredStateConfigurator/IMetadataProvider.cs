using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.Workflow.Entities;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Workflow.DesiredStateConfigurator
{
    /// <summary>
    /// MetadataProvider to get List Of Assigned Profiles from Entitlements or Currently Installed Profiles.
    /// </summary>
    public interface IMetadataProvider
    {
        /// <summary>
        /// Get the List of Assigned ProfileUuids From Agent.
        /// </summary>
        /// <param name="settings">DeviceSettings.</param>
        /// <returns>List of Profiles which are assigned.</returns>
        Task<Result<Resources>> ProvideAsync(DeviceSettings settings);
    }
}
