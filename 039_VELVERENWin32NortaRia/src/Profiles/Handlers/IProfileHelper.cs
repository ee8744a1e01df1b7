/*
 * Contract for profile group lookups and profile upkeep. It reads a group's settings as a
 * name-to-value dictionary or a single named setting, and it fetches a BIOS profile group model by
 * name. It also uninstalls one or all profiles, removes an installed passcode profile, reinstalls
 * all Admx profiles, and checks the logged-in user before profiles are installed.
 */
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using Core.Model;
using Microsoft.Extensions.DependencyInjection;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VELVEREN.Win32.NortaRia.Profiles.Handlers
{
    public interface IProfileHelper
    {
        Task<Dictionary<string, string>> GetProfileGroupSettingsAsync(string profileGroupId);

        Task<string> GetProfileSettingByProfileGroupIdAsync(string profileGroupId, string profileSettingName);

        Task UninstallAllProfilesAsync();

        Task<ExecutionStatus> UnInstallProfileAsync(string profileUdId);

        Task<ProfileGroupModel> GetBiosProfileGroupModelAsync(string name);

        Task CheckAndDeleteInstalledPasscodeProfileAsync();

        Task<Dictionary<string, string>> GetProfileSettingsAsync(string profileGroupId);

        /// <summary>
        /// Check if we can download and install profile based on user logged-in to system
        /// </summary>
        Task<bool> ValidateLoggedInUserAsync();

        Task ReinstallAllAdmxProfilesAsync();
    }
}
