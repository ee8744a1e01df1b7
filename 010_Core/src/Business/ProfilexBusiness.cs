using Core.Model;
using Core.Provider;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;

namespace Core.Business
{
    /// <summary>
    /// Deletes a profile together with its groups and settings, and maps profile lookups to the
    /// provider.
    /// </summary>
    public class ProfilexBusiness : IProfilexBusiness
    {
        #region Private Variables

        // Profilex provider
        private readonly IProfilexProvider profilexProvider;
        private readonly IProfileGroupBusiness profileGroupBusiness;
        private readonly ILogger<ProfilexBusiness> logger;

        #endregion Private Variables

        #region Constructor

        /// <summary>
        /// Constructor initialize internal variable with the request ones.
        /// </summary>
        /// <param name="profilexProvider">
        /// Profilex provider on which operation is performed.
        /// </param>
        public ProfilexBusiness(IProfilexProvider profilexProvider, IProfileGroupBusiness profileGroupBusiness, ILogger<ProfilexBusiness> logger)
        {
            this.profilexProvider = profilexProvider;
            this.profileGroupBusiness = profileGroupBusiness;
            this.logger = logger;
        }

        #endregion Constructor

        #region IProfileCore Implementation

        /// <summary>
        /// Method is used to add a Profilex or update it.
        /// </summary>
        /// <param name="profilexModel">
        /// Parameter is a profilexModel to create or update the Profilex.
        /// </param>
        /// <returns>
        /// Either true or false, based on success or failure respectively.
        /// </returns>
        public Task<bool> SaveProfilexBusinessAsync(ProfilexModel profilexModel)
        {
            return profilexProvider.SaveProfilexAsync(profilexModel);
        }

        /// <param name="profileUdid">
        /// Id of the profilex, uuid
        /// </param>
        /// <param name="deleteChild"> If true will delete child entity ProfileGroup.</param>
        /// <summary>
        /// Delete's the profilex belonging to a profileUniqueId
        /// </summary>
        /// <returns>
        /// Either true or false, based on success or failure respectively.
        /// </returns>
        public async Task<bool> DeleteProfilexByUdidAsync(string profileUdid, string userSid, bool deleteChild = true)
        {
            // Any failure in the cascade is logged and reported as false instead of being thrown.
            try
            {
                if (deleteChild)
                {
                    // If no profile is found, CompositeKey dereferences null; the exception is
                    // caught below and the profilex itself is not deleted.
                    var profilexModel = await SelectProfilexByUdidAsync(profileUdid, userSid).ConfigureAwait(false);
                    // Groups are keyed by CompositeKey, while the profile itself is deleted by its
                    // udid and user SID.
                    await profileGroupBusiness.DeleteProfileGroupByProfileIdAsync(profilexModel.CompositeKey, true).ConfigureAwait(false);
                }

                // The result of the group delete is not combined into the return value here.
                return await profilexProvider.DeleteProfilexByUdidAsync(profileUdid, userSid);
            }
            catch (System.Exception exception)
            {
                logger.LogError(exception, "Error while deleting the profiles and groups for {ProfileUdid} and {UserSid}", profileUdid, userSid);
                return false;
            }
        }

        /// <returns>
        /// User profilex instance that was found if any.
        /// </returns>
        public Task<ProfilexModel> SelectProfilexBusinessAsync(string profileGroupId, string userSid)
        {
            return profilexProvider.SelectProfileGroupAsync(profileGroupId, userSid);
        }

        /// <param name="profileUniqueKey">
        /// composite key of the profilex
        /// </param>
        /// <returns>
        /// User profilex instance that was found if any.
        /// </returns>
        public Task<ProfilexModel> SelectProfilexByUdidAsync(string profileUniqueKey, string userSid)
        {
            return profilexProvider.SelectProfileByUdidAsync(profileUniqueKey, userSid);
        }

        /// <summary>
        /// This method will fetch all the profilex associated with the user.
        /// </summary>
        /// <returns>
        /// An profilex array
        /// </returns>
        public Task<ProfilexModel[]> SelectAllProfilexAsync(string userSid)
        {
            // Passing false as the second argument limits the lookup to what the provider reads
            // from that flag; it is forwarded as is.
            return profilexProvider.SelectAllProfilexAsync(userSid, false);
        }

        public Task<ProfilexModel> SelectProfilexByUuidAsync(string profileUuid, string userSid)
        {
            return profilexProvider.SelectProfileByUuidAsync(profileUuid, userSid);
        }

        public Task<bool> UpdateProfileUserIdAsync(string oldUserId, string newUserId, string newUserSid)
        {
            return profilexProvider.UpdateProfileUserIdAsync(oldUserId, newUserId, newUserSid);
        }

        /// <summary>
        /// Method is used to delete all profiles of all user
        /// </summary>
        /// <returns>bool</returns>
        public async Task<bool> DeleteAllProfilesAsync()
        {
            // Covers every user, unlike SelectAllProfilexAsync, which is scoped to one SID.
            var profilexModel = await profilexProvider.GetAllProfilesAsyncForAllUsersAsync().ConfigureAwait(false);

            var isSuccess = true;

            // The loop keeps going after a failure so that as many profiles as possible are
            // removed.
            foreach (var profileX in profilexModel)
            {
                logger.LogDebug("Deleting Profile ID - {ID} with CompositeKey - {CompositeKey}", profileX.UniqueId, profileX.CompositeKey);

                var isProfileGroupDeleteSuccess = await profileGroupBusiness.DeleteProfileGroupByProfileIdAsync(profileX.CompositeKey, true).ConfigureAwait(false);
                // The profilex is deleted even when its group delete failed.
                var isProfilexDeleteSuccess = await profilexProvider.DeleteProfilexByUdidAsync(profileX.UniqueId, profileX.UserSid).ConfigureAwait(false);

                logger.LogDebug("Deleting Profile ID - {ID} with CompositeKey - {CompositeKey} was successful with profileGroup - {IsProfileGroupDeleteSuccess} and profilex - {IsProfilexDeleteSuccess}", profileX.UniqueId, profileX.CompositeKey, isProfileGroupDeleteSuccess, isProfilexDeleteSuccess);

                // One failure makes the overall result false. For example, three profiles with one
                // failed group delete give false. An exception stops the loop and propagates.
                isSuccess = isSuccess && isProfilexDeleteSuccess && isProfileGroupDeleteSuccess;
            }

            return isSuccess;
        }

        #endregion IProfileCore Implementation
    }
}
