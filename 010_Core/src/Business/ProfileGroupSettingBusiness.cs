using Core.Model;
using Core.Provider;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Core.Business
{
    /// <summary>
    /// Stores name/value settings attached to a profile group.
    /// </summary>
    public class ProfileGroupSettingBusiness : IProfileGroupSettingBusiness
    {
        #region Private Variables

        private readonly IProfileGroupSettingProvider profileGroupSettingProvider;
        #endregion Private Variables

        #region IProfileGroupSettingBusiness Implementation

        public ProfileGroupSettingBusiness(IProfileGroupSettingProvider profileGroupSettingProvider)
        {
            this.profileGroupSettingProvider = profileGroupSettingProvider;
        }

        /// <summary>
        /// Method is used to add a profile group setting or update it.
        /// </summary>
        /// <param name="profileGroupSettingsModel">
        /// Parameter is a profile group setting model to create or update the setting.
        /// </param>
        /// <returns>
        /// Either true or false, based on success or failure respectively.
        /// </returns>
        public async Task<bool> SaveProfileGroupSettingsBusinessAsync(ProfileGroupSettingModel profileGroupSettingsModel)
        {
            return await profileGroupSettingProvider.SaveProfileGroupSettingAsync(profileGroupSettingsModel);
        }

        /// <param name="profileGroupSettingId">
        /// Id of the profile group setting
        /// </param>
        /// <summary>
        /// Delete's the profile group setting with the given id
        /// </summary>
        /// <returns>
        /// Either true or false, based on success or failure respectively.
        /// </returns>
        public Task<bool> DeleteProfileGroupSetttingsBusinessAsync(string profileGroupSettingId)
        {
            return profileGroupSettingProvider.DeleteProfileGroupSettingAsync(profileGroupSettingId);
        }

        /// <summary>
        /// Delete's the profile group settings belonging to a profileGroupId
        /// </summary>
        /// <returns>
        /// Either true or false, based on success or failure respectively.
        /// </returns>
        public Task<bool> DeletePgSettingByPgIdAsync(string profileGroupId)
        {
            // Removes every setting of the group in one call; it is used by the group cascade
            // delete.
            return profileGroupSettingProvider.DeletePgSettingByPgIdAsync(profileGroupId);
        }

        /// <summary>
        /// Method fetch's all the profilex settings associated with a
        /// profile group if any.
        /// </summary>
        /// <returns>
        /// An array of profilex settings if any else null.
        /// </returns>
        public async Task<ProfileGroupSettingModel[]> SelectAllProfileGroupSettingsAsync(string profileGroupId)
        {
            // A null result makes GetProfileSettingsAsync return an empty map.
            return await profileGroupSettingProvider.SelectProfileGroupSettingByPgIdAsync(profileGroupId);
        }

        /// <summary>
        /// Method is used to fetch all profile setting or group setting
        /// </summary>
        /// <param name="profileGroupId">
        /// uuid of group for which the settings need to fetched.
        /// </param>
        /// <returns>dictionary</returns>
        public async Task<IDictionary<string, string>> GetProfileSettingsAsync(string profileGroupId)
        {
            // Flattens the group settings into a name-to-value map.
            var groupSettings = await SelectAllProfileGroupSettingsAsync(profileGroupId).ConfigureAwait(false);
            var settings = new Dictionary<string, string>();
            if (groupSettings == null)
            {
                return settings;
            }

            foreach (var setting in groupSettings)
            {
                // On a duplicate name the first occurrence wins and later values are dropped; Add
                // would throw on a duplicate key. For example, A=1 followed by A=2 gives A=1.
                if (!settings.ContainsKey(setting.Name))
                {
                    // A null Name would throw here as a dictionary key.
                    settings.Add(setting.Name, setting.Value);
                }
            }

            return settings;
        }

        #endregion IProfileGroupSettingBusiness Implementation
    }
}
