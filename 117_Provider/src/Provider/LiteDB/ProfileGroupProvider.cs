using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.Logging;
using Storage.Common;
using Storage.Contexts;
using EvviNo.Hub.Logging;
using VELVEREN.Win32.Agent.Entity;

namespace Provider.LiteDB
{
    /// <summary>
    /// This class provides access to the LiteDB repository to update and delete platform configuration information
    /// </summary>
    public class ProfileGroupProvider : IProfileGroupProvider
    {
        /// <summary>
        /// The underlying DB context for storage interactions
        /// </summary>
        private readonly IDbContext dbContext;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProfileGroupProvider"/> class
        /// </summary>
        /// <param name="dbContext">The <see cref="IDbContext"/> instance</param>
        public ProfileGroupProvider(IDbContext dbContext)
        {
            this.dbContext = dbContext;
        }

        /// <summary>
        /// Saves the ProfileGroupModel model into the database
        /// </summary>
        /// <param name="profileGroupModel"><see cref="ProfileGroupModel"/> instance</param>
        /// <returns>returns true for success and false for failure</returns>
        public async Task<bool> SaveProfileGroupAsync(ProfileGroupModel profileGroupModel)
        {
            _ = Enforce.NotNull(profileGroupModel, nameof(profileGroupModel));
            try
            {
                await DeleteProfileGroupAsync(profileGroupModel.Id);
            }
            catch (Exception ex)
            {
                Log.Logger.LogError(ex, "Failed to delete profile grp with id {Id}", profileGroupModel.Id);
            }

            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                return await storageContext.ProfileGroupRepository.UpsertAsync(profileGroupModel);
            }
        }

        /// <summary>
        /// Saves the ProfileGroup model enumeration into the database
        /// </summary>
        /// <param name="models">ProfileGroupModel instance</param>
        /// <returns>returns true for success and false for failure</returns>
        public async Task<bool> SaveProfileGroupAsync(IList<ProfileGroupModel> models)
        {
            if (models == null)
            {
                return false;
            }

            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                return await storageContext.ProfileGroupRepository.UpsertManyAsync(models) >= 0;
            }
        }

        /// <summary>
        /// Deletes the ProfileGroupModel model from the database
        /// </summary>
        /// <param name="profileGroupId">Profile group Id</param>
        /// <returns>returns true for success and false for failure</returns>
        public async Task<bool> DeleteProfileGroupAsync(string profileGroupId)
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                List<string> profileGroupIds =
                    (await storageContext.ProfileGroupRepository.GetManyAsync(pg => pg.Id == profileGroupId))
                    .Select(pg => pg.Id)
                    .ToList();
                return await storageContext.ProfileGroupRepository.DeleteProfileGroupAsync(profileGroupIds) > 0;
            }
        }

        /// <summary>
        /// Deletes the ProfileGroupModel model from the database
        /// </summary>
        /// <param name="profileId">Profile Id</param>
        /// <returns>returns true for success and false for failure</returns>
        public async Task<bool> DeleteProfileGroupByProfileIdAsync(string profileId)
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                List<string> profileGroupIds =
                    (await storageContext.ProfileGroupRepository.GetManyAsync(pg => pg.ProfileId == profileId))
                    .Select(pg => pg.Id)
                    .ToList();
                return await storageContext.ProfileGroupRepository.DeleteProfileGroupAsync(profileGroupIds) > 0;
            }
        }

        /// <summary>
        /// Selects the profile group
        /// </summary>
        /// <param name="profileGroupId">The groupId</param>
        /// <returns>ProfileGroupModel instance</returns>
        public async Task<ProfileGroupModel> SelectProfileGroupAsync(string profileGroupId)
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                var models = await storageContext.ProfileGroupRepository.GetManyAsync(pg => pg.Id == profileGroupId);
                return models.SingleOrDefault();
            }
        }

        /// <summary>
        /// Select the profile groups
        /// </summary>
        /// <param name="profileId">profile Id</param>
        /// <returns>List of ProfileGroupModel instance</returns>
        public async Task<ProfileGroupModel[]> SelectProfileGroupsAsync(string profileId)
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                return (await storageContext.ProfileGroupRepository.GetManyAsync(pg => pg.ProfileId == profileId)).ToArray();
            }
        }

        /// <summary>
        /// Select the profile groups by type
        /// </summary>
        /// <param name="profileType">profile type</param>
        /// <returns>List of <see cref="ProfileGroupModel"/> instance</returns>
        public async Task<ProfileGroupModel[]> SelectProfileGroupsByTypeAsync(string profileType)
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                return (await storageContext.ProfileGroupRepository.GetManyAsync(pg => pg.Type == profileType)).ToArray();
            }
        }

        /// <summary>
        /// Updates the UserId of all the profile groups
        /// </summary>
        /// <param name="oldUserId">The old user id</param>
        /// <param name="newUserId">The new user id</param>
        /// <returns>Returns true if a profile group was updated and false otherwise</returns>
        public async Task<bool> UpdateProfileGroupUserIdAsync(string oldUserId, string newUserId)
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                var profileGroups = await storageContext.ProfileGroupRepository.GetManyAsync(pg => pg.UserId == oldUserId);
                foreach (var profileGroup in profileGroups)
                {
                    profileGroup.UserId = newUserId;
                }

                return await storageContext.ProfileGroupRepository.UpsertManyAsync(profileGroups) >= 0;
            }
        }

        /// <summary>
        /// Updates the profile context for all the saved profiles
        /// </summary>
        /// <returns>Returns true if the profile context was update and false otherwise.</returns>
        public async Task<bool> UpdateProfileContextAsync()
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                var profileGroups = await storageContext.ProfileGroupRepository.GetAllAsync();
                foreach (var profileGroup in profileGroups)
                {
                    var profileExecutionContext = this.GetExecutionContext(profileGroup);
                    if (profileExecutionContext != ProfileExecutionContext.Undefined)
                    {
                        profileGroup.ProfileExecutionContext = profileExecutionContext;
                        continue;
                    }

                    if (ProfileConstants.DeviceProfiles.Contains(profileGroup.Type) && ProfileConstants.UserProfiles.Contains(profileGroup.Type))
                    {
                        await UpdateProfileContextForWinRTAsync(storageContext, profileGroup);
                    }
                    else
                    {
                        profileGroup.ProfileExecutionContext = ProfileExecutionContext.User;
                    }
                }

                return await storageContext.ProfileGroupRepository.UpsertManyAsync(profileGroups) >= 0;
            }
        }

        /// <summary>
        /// Sets the profile context for profile groups related to profiles that supports both user based and device based context.
        /// </summary>
        /// <param name="storageContext">The storage context.</param>
        /// <param name="profileGroup">The profile group.</param>
        /// <returns>Task that needs to be awaited</returns>
        private static async Task UpdateProfileContextForWinRTAsync(ILiteDbContextAsync storageContext, ProfileGroupModel profileGroup)
        {
            // Profiles that can be both user based and device based -  ProfileConstants.DeviceProfiles and ProfileConstants.UserProfiles
            // Certificates are currently the only profile that falls in the category. Future profiles will be added based on the profile type.
            if (profileGroup.Type.Equals("com.lanvaren.winrt.certificate"))
            {
                var storeLocationSettings = await storageContext.ProfileGroupSettingRepository.GetManyAsync(
                    pgs => pgs.ProfileGroupId == profileGroup.Id && pgs.Name.Equals("StoreLocation"));
                var storeLocation = storeLocationSettings?.FirstOrDefault()?.Value;
                if (int.TryParse(storeLocation, out var storeLocationValue))
                {
                    profileGroup.ProfileExecutionContext = storeLocationValue == 2 ? ProfileExecutionContext.System : ProfileExecutionContext.User;
                }
            }
            else
            {
                // Default for WinRT profiles
                profileGroup.ProfileExecutionContext = ProfileExecutionContext.User;
            }
        }

        /// <summary>
        /// Gets the <see cref="ProfileExecutionContext"/> that an profile group can have.
        /// </summary>
        /// <param name="profileGroup">The profile group.</param>
        /// <returns>The profile execution context for the profile group</returns>
        private ProfileExecutionContext GetExecutionContext(ProfileGroupModel profileGroup)
        {
            if (ProfileConstants.UserProfiles.Contains(profileGroup.Type) && !ProfileConstants.DeviceProfiles.Contains(profileGroup.Type))
            {
                return ProfileExecutionContext.User;
            }
            else if (ProfileConstants.DeviceProfiles.Contains(profileGroup.Type) && !ProfileConstants.UserProfiles.Contains(profileGroup.Type))
            {
                return ProfileExecutionContext.System;
            }

            return ProfileExecutionContext.Undefined;
        }
    }
}
