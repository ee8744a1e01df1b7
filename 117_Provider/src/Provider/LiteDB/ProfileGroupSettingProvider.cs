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

namespace Provider.LiteDB
{
    public class ProfileGroupSettingProvider : IProfileGroupSettingProvider
    {
        /// <summary>
        /// The underlying DB context for storage interactions
        /// </summary>
        private readonly IDbContext dbContext;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProfileGroupSettingProvider"/> class
        /// </summary>
        /// <param name="dbContext">The <see cref="IDbContext"/> instance</param>
        public ProfileGroupSettingProvider(IDbContext dbContext)
        {
            this.dbContext = dbContext;
        }

        /// <summary>
        /// Saves ProfileGroup settings
        /// </summary>
        /// <param name="profileGroupSettingModel"><see cref="ProfileGroupSettingModel"/> instance</param>
        /// <returns>returns true for success and false for failure</returns>
        public async Task<bool> SaveProfileGroupSettingAsync(ProfileGroupSettingModel profileGroupSettingModel)
        {
            _ = Enforce.NotNull(profileGroupSettingModel, nameof(profileGroupSettingModel));

            try
            {
                await DeleteProfileGroupSettingAsync(profileGroupSettingModel.ProfileGroupId, profileGroupSettingModel.Name);
            }
            catch (Exception ex)
            {
                Log.Logger.LogError(ex, "Failed to delete profile grp settings with uniqueId GpId : {ProfileGroupId} , Key : {Name}", profileGroupSettingModel.ProfileGroupId, profileGroupSettingModel.Name);
            }

            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                return await storageContext.ProfileGroupSettingRepository.UpsertAsync(profileGroupSettingModel);
            }
        }

        /// <summary>
        /// Saves ProfileGroup settings
        /// </summary>
        /// <param name="models"> <see cref="ProfileGroupSettingModel"/> instances</param>
        /// <returns> returns true for success and false for failure</returns>
        public async Task<bool> SaveProfileGroupSettingAsync(IList<ProfileGroupSettingModel> models)
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                return await storageContext.ProfileGroupSettingRepository.UpsertManyAsync(models) >= 0;
            }
        }

        /// <summary>
        /// Deletes the profile group setting by setting Id
        /// </summary>
        /// <param name="profileGroupSettingId">The profileGroupSettingid</param>
        /// <returns>returns true for success and false for failure</returns>
        public async Task<bool> DeleteProfileGroupSettingAsync(string profileGroupSettingId)
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                var ids = (await storageContext.ProfileGroupSettingRepository.GetManyAsync(pgs => pgs.Id == profileGroupSettingId)).Select(pgs => pgs.Id).ToList();
                return await storageContext.ProfileGroupSettingRepository.DeleteProfileGroupSettingAsync(ids) > 0;
            }
        }

        /// <summary>
        /// Deletes profile group settings by group Id
        /// </summary>
        /// <param name="profileGroupId">The group Id</param>
        /// <returns>returns true for success and false for failure</returns>
        public async Task<bool> DeletePgSettingByPgIdAsync(string profileGroupId)
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                var ids = (await storageContext.ProfileGroupSettingRepository.GetManyAsync(pgs => pgs.ProfileGroupId == profileGroupId)).Select(pgs => pgs.Id).ToList();
                return await storageContext.ProfileGroupSettingRepository.DeleteProfileGroupSettingAsync(ids) > 0;
            }
        }

        /// <summary>
        /// Deletes the profile group setting by group Id and setting name
        /// </summary>
        /// <param name="profileGroupId">The profileGroupId</param>
        /// <param name="keyName">The settingName</param>
        /// <returns>returns true for success and false for failure</returns>
        public async Task<bool> DeleteProfileGroupSettingAsync(string profileGroupId, string keyName)
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                var ids = (await storageContext.ProfileGroupSettingRepository.GetManyAsync(pgs => pgs.ProfileGroupId == profileGroupId && keyName.Equals(pgs.Name, StringComparison.OrdinalIgnoreCase))).Select(pgs => pgs.Id).ToList();
                return await storageContext.ProfileGroupSettingRepository.DeleteProfileGroupSettingAsync(ids) > 0;
            }
        }

        /// <summary>
        /// Selects the profile group setting by Id
        /// </summary>
        /// <param name="profileGroupSettingModelId">The profile group setting Id</param>
        /// <returns>ProfileGroupSettingModel instance</returns>
        public async Task<ProfileGroupSettingModel> SelectProfileGroupSettingAsync(string profileGroupSettingModelId)
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                var models = await storageContext.ProfileGroupSettingRepository.GetManyAsync(pgs => pgs.Id == profileGroupSettingModelId);
                return models.SingleOrDefault();
            }
        }

        /// <summary>
        /// Selects the profile group settings by group Id
        /// </summary>
        /// <param name="profileGroupSettingModelId">The profilegroup Id</param>
        /// <returns>Array of ProfileGroupSettingModel</returns>
        public async Task<ProfileGroupSettingModel[]> SelectProfileGroupSettingByPgIdAsync(string profileGroupSettingModelId)
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                var models = await storageContext.ProfileGroupSettingRepository.GetManyAsync(pgs => pgs.ProfileGroupId == profileGroupSettingModelId);
                return models.ToArray();
            }
        }
    }
}
