using Core.Model;
using Core.Provider;
using Microsoft.Extensions.Logging;
using System.Linq;
using System.Threading.Tasks;

namespace Core.Business
{
    /// <summary>
    /// Deletes profile groups together with their child settings so that no orphaned settings
    /// remain behind.
    /// </summary>
    public class ProfileGroupBusiness : IProfileGroupBusiness
    {
        #region Private Variables

        // Profile group provider
        private readonly IProfileGroupProvider profileGroupProvider;
        /// <summary>
        /// Used for cascading deletes of the settings that belong to each group.
        /// </summary>
        private readonly IProfileGroupSettingBusiness profileGroupSettingBusiness;
        private readonly ILogger<ProfileGroupBusiness> logger;

        #endregion Private Variables

        #region Constructor

        public ProfileGroupBusiness(IProfileGroupProvider profileGroupProvider, IProfileGroupSettingBusiness profileGroupSettingBusiness, ILogger<ProfileGroupBusiness> logger)
        {
            this.profileGroupProvider = profileGroupProvider;
            this.profileGroupSettingBusiness = profileGroupSettingBusiness;
            this.logger = logger;
        }

        #endregion Constructor

        #region IProfileCore Implementation

        /// <summary>
        /// Method is used to save profile group.
        /// </summary>
        /// <param name="profileGroupModel">
        /// Parameter is a ProfileGroupMOdel to create or update the group.
        /// </param>
        /// <returns>
        /// Either true or false, based on success or failure respectively.
        /// </returns>
        public Task<bool> SaveProfileGroupBusinessAsync(ProfileGroupModel profileGroupModel)
        {
            return profileGroupProvider.SaveProfileGroupAsync(profileGroupModel);
        }

        /// <param name="profileId">
        /// This id is used to get the profileGroup against the profileId
        /// </param>
        /// <param name="deleteChild">
        /// If true will delete child entity ProfileGroupSettings.
        /// </param>
        /// <summary>
        /// Delete's the profile group belonging to a profileId
        /// </summary>
        /// <returns>
        /// Either true or false, based on success or failure respectively.
        /// </returns>
        public async Task<bool> DeleteProfileGroupByProfileIdAsync(string profileId, bool deleteChild = true)
        {
            // Settings must be deleted before their groups, because once a group is removed its
            // ids can no longer be looked up by profile id.
            if (deleteChild)
            {
                // Profile id here is the profile's composite key, as passed in by
                // ProfilexBusiness.
                var profileGroupModels = await SelectProfileGroupsAsync(profileId).ConfigureAwait(false);
                foreach (var id in profileGroupModels.Select(m => m.Id))
                {
                    logger.LogInformation("Deleting Profile Group ID - {id}", id);
                    // A false result from the settings delete is ignored, and the group delete
                    // still runs.
                    await profileGroupSettingBusiness.DeletePgSettingByPgIdAsync(id).ConfigureAwait(false);
                }
            }

            logger.LogInformation("Deleting Profile ID - {id}", profileId);
            // The return value reflects only the group delete, not the settings deletes.
            return await profileGroupProvider.DeleteProfileGroupByProfileIdAsync(profileId).ConfigureAwait(false);
        }

        /// <summary>
        /// Single-group variant of the cascade. Settings are removed first, and their result does
        /// not affect the returned value.
        /// </summary>
        public async Task<bool> DeleteProfileGroupByProfileGroupIdAsync(string profileGroupId, bool deleteChild = true)
        {
            if (deleteChild)
            {
                logger.LogInformation("Deleting Profile Group Settings for GroupID - {Id}", profileGroupId);
                await profileGroupSettingBusiness.DeletePgSettingByPgIdAsync(profileGroupId).ConfigureAwait(false);
            }

            logger.LogInformation("Deleting Profile Group for GroupID - {Id}", profileGroupId);
            return await profileGroupProvider.DeleteProfileGroupAsync(profileGroupId).ConfigureAwait(false);
        }

        /// <summary>
        /// Select profile group on a profileId basis
        /// </summary>
        /// <param name="profileId">
        /// Id, uuid of the profilex
        /// </param>
        /// <returns>
        /// Array of profilex groups that are fetched.
        /// </returns>
        public Task<ProfileGroupModel[]> SelectProfileGroupsAsync(string profileId)
        {
            // An empty array is needed for the cascade loop above; a null here would throw there.
            return profileGroupProvider.SelectProfileGroupsAsync(profileId);
        }

        public Task<ProfileGroupModel[]> SelectProfileGroupsByTypeAsync(string profileType)
        {
            return profileGroupProvider.SelectProfileGroupsByTypeAsync(profileType);
        }

        /// <summary>
        /// Select a profile group by its id.
        /// </summary>
        /// <param name="profileGroupId">
        /// The profile group id to search.
        /// </param>
        /// <returns>
        /// The profile group found if any.
        /// </returns>
        public Task<ProfileGroupModel> SelectProfileGroupByIDAsync(string profileGroupId)
        {
            return profileGroupProvider.SelectProfileGroupAsync(profileGroupId);
        }

        #endregion IProfileCore Implementation
    }
}
