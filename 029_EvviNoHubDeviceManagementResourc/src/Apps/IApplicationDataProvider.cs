/*
 * Lists application data for a user SID. Every filter flag defaults to false, so callers opt in to
 * each restriction or inclusion.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvviNo.Hub.DeviceManagementResources.Apps
{
    public interface IApplicationDataProvider
    {
        Task<IEnumerable<ApplicationData>> GetApplicationsAsync(string userSid, bool loadOnlyDeviceApplications = false, bool includeSystemApps = false,
            bool includeWithoutDisplayName = false, bool queryExtendedDetails = false, bool loadOnlyHubTargetedApps = false, bool isUasSample = false);
    }
}
