/*
 * Declares how installed application details are gathered: asynchronously for a user SID, or
 * synchronously from a given registry key. Flags choose whether to include system apps and entries
 * with no display name, and all flags default to false.
 */
namespace VELVEREN.Win32.Utilities.ApplicationDetailsProvider
{
    using VELVEREN.Win32.Agent.Entity.ApplicationDetails;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public interface IApplicationDetailsProvider
    {
        Task<IEnumerable<Application>> GetApplicationListDetailsAsync(
            string userSid,
            bool loadOnlyDeviceApplications = false,
            bool includeSystemApps = false,
            bool includeWithoutDisplayName = false);

        IEnumerable<Application> GetApplicationDetailsFromRegistry(
            Microsoft.Win32.RegistryKey registryKey,
            bool includeSystemApps = false,
            bool includeWithoutDisplayName = false);

        void FilterParentKeyName(List<string> managedAppIdsMissing, List<Application> unmanagedApps);
    }
}
