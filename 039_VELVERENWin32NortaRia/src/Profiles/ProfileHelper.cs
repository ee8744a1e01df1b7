using Core.Business;
using Core.Model;

using Microsoft.Extensions.Logging;

using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.NortaRia.Profiles.Handlers;
using VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers.Admx;
using VELVEREN.Win32.Utilities.RegistryManager;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VELVEREN.Win32.NortaRia.Profiles
{
    /// <summary>
    /// Contains helper methods for managing profiles.
    /// </summary>
    public class ProfileHelper : IProfileHelper
    {
        private readonly IProfileGroupBusiness profileGroupBusiness;
        private readonly IProfilexBusiness profilexBusiness;
        private readonly IProfileGroupSettingBusiness profileGroupSettingBusiness;
        private readonly IProfileHandlerFactory profileHandlerFactory;
        private readonly IHelper helper;
        private readonly IRegistryHelper registryHelper;
        private readonly IUserMapBusiness userMapBusiness;
        private readonly IAdmxProfileExecutor admxProfileExecutor;
        private readonly ILogger<ProfileHelper> logger;

        /// <summary>
        /// Initializes an instance of the <see cref="ProfileHelper" /> class.
        /// </summary>
        /// <param name="profileGroupBusiness">ProfileGroup Business Component.</param>
        /// <param name="profilexBusiness">Profilex Business Component.</param>
        /// <param name="profileGroupSettingBusiness">ProfileGroupSetting Business Component.</param>
        /// <param name="profileHandlerFactory">The profile handler factory.</param>
        /// <param name="helper">The agent helper.</param>
        /// <param name="registryHelper">The registry helper.</param>
        /// <param name="userMapBusiness">The userMap business component.</param>
        /// <param name="admxProfileExecutor">The admx profile execurot</param>
        /// <param name="logger" >Logger instance.</param>
        public ProfileHelper(
            IProfileGroupBusiness profileGroupBusiness,
            IProfilexBusiness profilexBusiness,
            IProfileGroupSettingBusiness profileGroupSettingBusiness,
            IProfileHandlerFactory profileHandlerFactory,
            IHelper helper,
            IRegistryHelper registryHelper,
            IUserMapBusiness userMapBusiness,
            IAdmxProfileExecutor admxProfileExecutor,
            ILogger<ProfileHelper> logger)
        {
            this.profileGroupBusiness = profileGroupBusiness;
            this.profilexBusiness = profilexBusiness;
            this.profileGroupSettingBusiness = profileGroupSettingBusiness;
            this.profileHandlerFactory = profileHandlerFactory;
            this.helper = helper;
            this.registryHelper = registryHelper;
            this.userMapBusiness = userMapBusiness;
            this.admxProfileExecutor = admxProfileExecutor;
            this.logger = logger;
        }

        /// <summary>
        /// Gets or sets last executed profile UUID. 
        /// </summary>
        static public string ProfileUuid { get; set; }

        /// <summary>
        /// Gets or sets current profile execution context.
        /// </summary>
        static public ProfileExecutionContext CurrentProfileExecutionContext { get; set; }

        /// <summary>
        /// Uninstalls all installed profiles on a device.
        /// </summary>
        public async Task UninstallAllProfilesAsync()
        {
            try
            {
                var userSid = await userMapBusiness.GetActiveUserSidAsync().ConfigureAwait(false);

                registryHelper.UpdateRegistry("SOFTWARE\\LANVAREN",
                                                            "PasscodeProfilePresent",
                                                            "False");

                // Uninstall admx profiles and delete data from db.
                await CheckAndDeleteInstalledAdmxProfilesAsync().ConfigureAwait(false);
                
                var profilexModels = await profilexBusiness.SelectAllProfilexAsync(userSid).ConfigureAwait(false);

                foreach (var profilexModel in profilexModels)
                {
                    var profileGroupModels = (await profileGroupBusiness.SelectProfileGroupsAsync(profilexModel.CompositeKey)
                                                                        .ConfigureAwait(false))
                                                                        .Where(x => x.Type != "com.lanvaren.winrt.admx");

                    foreach (var profileGroupModel in profileGroupModels)
                    {
                        var profileHandler = profileHandlerFactory.CreateObject(new Characteristic { Type = profileGroupModel.Type });

                        logger.LogDebug(
                            "ProfileHelper: Uninstalling profile of type {profileType} with handler of type {handlerType}.",
                            profileGroupModel.Type,
                            profileHandler.GetType().Name);

                        await profileHandler.UnInstallProfileAsync(profileGroupModel.Id).ConfigureAwait(false);
                    }

                    await profilexBusiness.DeleteProfilexByUdidAsync(profilexModel.UniqueId, userSid).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Unable to uninstall profiles.");
            }
        }

        /// <summary>
        /// Uninstalls the profile specified by the id.
        /// </summary>
        /// <param name="profileUdId">Uninstall the profile specified by the udid.</param>
        public async Task<ExecutionStatus> UnInstallProfileAsync(string profileUdId)
        {
            try
            {
                var userSid = await userMapBusiness.GetActiveUserSidAsync().ConfigureAwait(false);
                var profile = await profilexBusiness.SelectProfilexByUdidAsync(profileUdId, userSid).ConfigureAwait(false);
                if (profile == null)
                {
                    logger.LogError($"The profile object is null. Returning the status as success.");
                    return ExecutionStatus.Success;
                }

                var profileGroupModels = await profileGroupBusiness.SelectProfileGroupsAsync(profile.CompositeKey)
                                                                      .ConfigureAwait(false);

                foreach (var profileGroupModel in profileGroupModels)
                {
                    var profileHandler = profileHandlerFactory.CreateObject(new Characteristic { Type = profileGroupModel.Type });

                    logger.LogDebug(
                        "Uninstalling profile of type {profileType} with handler of type {handlerType}.",
                           profileGroupModel.Type,
                           profileHandler.GetType().Name);

                    await profileHandler.UnInstallProfileAsync(profileGroupModel.Id).ConfigureAwait(false);
                }

                // setting the arg value as true, to avoid trigger product catalog command
                await profilexBusiness.DeleteProfilexByUdidAsync(profile.UniqueId, userSid, true).ConfigureAwait(false);


                var remainingProfiles = await profilexBusiness.SelectAllProfilexAsync(userSid).ConfigureAwait(false);

                if (remainingProfiles == null || remainingProfiles.Length == 0)
                {
                    return ExecutionStatus.Success;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Uninstalling of profile {profileUdId} failed ", profileUdId);
                return ExecutionStatus.Failure;
            }

            return ExecutionStatus.Success;
        }

        /// <summary>
        /// Gets the setting key-value pairs for the specified profile.
        /// If the profile is not found returns an empty dictionary.
        /// </summary>
        /// <param name="profileGroupId">The profile Group id.</param>
        /// <returns> A dictionary of settings. </returns>
        public Task<Dictionary<string, string>> GetProfileGroupSettingsAsync(string profileGroupId)
        {
            return GetProfileSettingsAsync(profileGroupId);
        }

        /// <summary>
        /// Gets the setting key-value pairs for the specified profile.
        /// If the profile is not found returns an empty dictionary.
        /// </summary>
        /// <param name="profileGroupId">The profile Group id.</param>
        /// <returns>A dictionary of settings.</returns>
        public async Task<Dictionary<string, string>> GetProfileSettingsAsync(string profileGroupId)
        {
            var profileGroupSettings = await profileGroupSettingBusiness.SelectAllProfileGroupSettingsAsync(profileGroupId)
                                                                            .ConfigureAwait(false);

            var profileSettings = new Dictionary<string, string>();

            foreach (var profileGroupSetting in profileGroupSettings)
            {
                if (!profileSettings.ContainsKey(profileGroupSetting.Name))
                {
                    profileSettings.Add(profileGroupSetting.Name, profileGroupSetting.Value);
                }
            }

            return profileSettings;
        }

        /// <summary>
        /// Checks for already installed profile and delete it if it's installed.
        /// </summary>
        public async Task CheckAndDeleteInstalledPasscodeProfileAsync()
        {
            var userSid = await userMapBusiness.GetActiveUserSidAsync().ConfigureAwait(false);
            var profilexModels = await profilexBusiness.SelectAllProfilexAsync(userSid).ConfigureAwait(false);

            var passcodeProfileGroups = await
                profileGroupBusiness.SelectProfileGroupsByTypeAsync("com.lanvaren.winrt.passcode")
                                    .ConfigureAwait(false);

            var unifiedAgentSettings = new UnifiedAgentSettings();

            await unifiedAgentSettings.SetPasswordExpiredAsync("false");

            if (passcodeProfileGroups == null || passcodeProfileGroups.Length == 0)
            {
                logger.LogDebug("No passcode profile previously installed.");
                return;
            }

            foreach (var profileId in passcodeProfileGroups.Select(passcodeProfileGroup => passcodeProfileGroup.ProfileId))
            {
                logger.LogDebug("Deleting previously installed profile. Profile Id - {ProfileId}", profileId);

                await helper.DeleteProfileFromDatabaseAsync(profileId, userSid).ConfigureAwait(false);

                foreach (var profilexModel in profilexModels.Where(profilexModel => profilexModel.CompositeKey == profileId))
                {
                    await UnInstallProfileAsync(profilexModel.UniqueId).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Gets the profile Group.
        /// </summary>
        /// <param name="name">name of the profile group model</param>
        /// <returns>ProfileGroup Instance.</returns>
        public async Task<ProfileGroupModel> GetBiosProfileGroupModelAsync(string name)
        {
            var bios = await
               profileGroupBusiness.SelectProfileGroupsByTypeAsync("com.lanvaren.winrt.bios").ConfigureAwait(false);

            if (bios == null)
            {
                return null;
            }

            return string.IsNullOrEmpty(name) ? bios.FirstOrDefault() : bios.FirstOrDefault(p => p.Name.Equals(name));
        }

        /// <summary>
        /// Gets the profile group setting value.
        /// </summary>
        /// <param name="profileGroupId">profile group id corresponding to the profile group setting.</param>
        /// <param name="profileSettingName">profile group setting name.</param>
        /// <returns>profile group setting value. </returns>
        public async Task<string> GetProfileSettingByProfileGroupIdAsync(string profileGroupId, string profileSettingName)
        {
            try
            {
                var bios = await profileGroupBusiness.SelectProfileGroupsByTypeAsync(profileGroupId).ConfigureAwait(false);
                var bios1 = bios.FirstOrDefault();
                if (bios1 is not null)
                {
                    var profileGroupSettingsList = await profileGroupSettingBusiness.SelectAllProfileGroupSettingsAsync(bios1.Id).ConfigureAwait(false);

                    return profileGroupSettingsList?.FirstOrDefault(x => x.Name == profileSettingName)?.Value;
                }
            }
            catch (Exception e)
            {
                logger.LogError("unable to get profile settings value {exception}", e);
            }

            return string.Empty;
        }

        /// <summary>
        /// Verifies if the logged in user is valid user
        /// </summary>
        /// <returns>returns true if the user is valid, false otherwise</returns>
        public async Task<bool> ValidateLoggedInUserAsync()
        {
            try
            {
                var currentUserSid = await helper.GetCurrentUserSidAsync().ConfigureAwait(false);
                return await userMapBusiness.IsSessionValidAsync(currentUserSid).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Exception occured while validating the logged in user against active user");
                return false;
            }
        }

        /// <summary>
        /// Reinstalls all ADMX profiles for the active user.
        /// </summary>
        public Task ReinstallAllAdmxProfilesAsync()
        {
            return admxProfileExecutor.ReinstallAllAdmxProfilesAsync();
        }

        /// <summary>
        /// Checks the profileGroup table and remove the ADMX profiles, if any exist.
        /// </summary>
        private async Task CheckAndDeleteInstalledAdmxProfilesAsync()
        {
            var admxProfileGroups = await profileGroupBusiness.SelectProfileGroupsByTypeAsync("com.lanvaren.winrt.admx")
                                                         .ConfigureAwait(false);

            if (admxProfileGroups is null || admxProfileGroups.Length == 0)
            {
                logger.LogDebug("No ADMX profiles are currently installed.");
                return;
            }

            if (!await admxProfileExecutor.UninstallAllAdmxProfilesAsync().ConfigureAwait(false))
            {
                logger.LogDebug("Failed to uninstall Admx profiles.");
                return;
            }

            foreach (var admxProfileGroup in admxProfileGroups)
            {
                logger.LogDebug("Deleting Admx Profile Group for ProfileId - {Id}", admxProfileGroup.ProfileId);

                // setting the arg value as true, to avoid trigger product catalog command
                await profileGroupBusiness.DeleteProfileGroupByProfileGroupIdAsync(admxProfileGroup.Id, true).ConfigureAwait(false);
            }
        }
    }
}
