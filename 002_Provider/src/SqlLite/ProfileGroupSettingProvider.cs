using System;
using System.Collections.Generic;
using System.Data.Entity.Migrations;
using System.Linq;
using VELVEREN.Win32.Utilities.GenericHelper;
using Core.Model;
using Microsoft.Extensions.Logging;
using Provider.Helpers;
using Helper = Provider.Helpers.Helper;
using Storage.Common;
using EvviNo.Hub.Logging;

namespace Provider.SqlLite
{
    public class ProfileGroupSettingProvider
    {
        private readonly IHelper _helper;
        private readonly ILogger<ProfileGroupSettingProvider> logger;

        public ProfileGroupSettingProvider(IHelper helper)
            : this(helper, Log.CreateLogger<ProfileGroupSettingProvider>())
        {
        }

        public ProfileGroupSettingProvider(IHelper helper, ILogger<ProfileGroupSettingProvider> logger)
        {
            _helper = helper;
            this.logger = logger;
        }

        /// <summary>
        /// Saves the Profile group settings using a SQLite database Repository.
        /// </summary>
        /// <param name="profileGroupSettingModel">The profile group settings as POCO</param>
        /// <returns>bool true - saved successfully/false - failed</returns>
        public bool SaveProfileGroupSetting(ProfileGroupSettingModel profileGroupSettingModel)
        {
            Enforce.NotNull(profileGroupSettingModel, nameof(profileGroupSettingModel));
            var profileGroupSettingEntity = MapPOCOtoEntity(profileGroupSettingModel);
            try
            {
                DeleteProfileGroupSetting(profileGroupSettingEntity.profileGpId, profileGroupSettingEntity.name);
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Failed to delete profile grp settings with uniqueId GpId : {gpid} , Key : {name}", profileGroupSettingEntity.profileGpId, profileGroupSettingEntity.name);
            }
            
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var dbEntities = new awWindowsAgentProviderDbEntities(_helper))
                {
                    dbEntities.profileGroupSettings.AddOrUpdate(profileGroupSettingEntity);
                    return dbEntities.SaveChanges() > 0;
                }
            }
            finally
            {
               Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Deleted the Profile group settings using a SQLite database Repository.
        /// </summary>
        /// <param name="profileGroupSettingId">Profile group settings ID</param>
        /// <returns>bool true - Deleted successfully/false - Profile group settings deletion failed</returns>
        public bool DeleteProfileGroupSetting(string profileGroupSettingId)
        {
            Helper.AgentDatabaseSemaphore
                .Wait();
            try
            {
                using (var dbEntities = new awWindowsAgentProviderDbEntities(_helper))
                {
                    foreach (var item in dbEntities.profileGroupSettings.Where(pgs => pgs.profileGpSettingsId == profileGroupSettingId))
                        dbEntities.profileGroupSettings.Remove(item);
                    return dbEntities.SaveChanges() > 0;
                }
            }
            finally
            {
               Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Deleted the Profile group settings using a SQLite database Repository.
        /// </summary>
        /// <param name="profileGroupSettingId">Profile group settings ID</param>
        /// <param name="keyName">Profile group settings Name</param>
        /// <returns>bool true - Deleted successfully/false - Profile group settings deletion failed</returns>
        public bool DeleteProfileGroupSetting(string profileGroupSettingId, string keyName)
        {
            Helper.AgentDatabaseSemaphore
                .Wait();
            try
            {
                using (var dbEntities = new awWindowsAgentProviderDbEntities(_helper))
                {
                    foreach (var item in dbEntities.profileGroupSettings.Where(pgs => pgs.profileGpId == profileGroupSettingId && pgs.name.ToLower() == keyName.ToLower()))
                        dbEntities.profileGroupSettings.Remove(item);
                    return dbEntities.SaveChanges() > 0;
                }
            }
            finally
            {
               Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Deleted the Profile group settings using a SQLite database Repository.
        /// </summary>
        /// <param name="profileGroupId">Profile group ID</param>
        /// <returns>bool true - Deleted successfully/false - Profile group settings deletion failed</returns>
        public bool DeletePgSettingByPgId(string profileGroupId)
        {
            Helper.AgentDatabaseSemaphore
                .Wait();
            try
            {
                using (var dbEntities = new awWindowsAgentProviderDbEntities(_helper))
                {
                    foreach (var item in dbEntities.profileGroupSettings.Where(pgs => pgs.profileGpId == profileGroupId))
                        dbEntities.profileGroupSettings.Remove(item);
                    return dbEntities.SaveChanges() > 0;
                }
            }
            finally
            {
               Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Selects the Profile group settings using a SQLite database Repository.
        /// </summary>
        /// <param name="profileGroupSettingModelId">Profile group settings ID</param>
        /// <returns>Profile group settings as POCO</returns>
        public ProfileGroupSettingModel SelectProfileGroupSetting(string profileGroupSettingModelId)
        {
            Helper.AgentDatabaseSemaphore
                .Wait();
            try
            {
                using (var dbEntities = new awWindowsAgentProviderDbEntities(_helper))
                {
                    return MapEntitytoPOCO(dbEntities.profileGroupSettings.Where(pgs => pgs.profileGpSettingsId == profileGroupSettingModelId).FirstOrDefault());
                }
            }
            finally
            {
               Helper.AgentDatabaseSemaphore.Release();
            }
        }
        /// <summary>
        /// Selects the Profile group settings using a SQLite database Repository.
        /// </summary>
        /// <param name="profileGroupSettingModelId">Profile group settings ID</param>
        /// <returns>Profile group settings as POCO</returns>
        public ProfileGroupSettingModel[] SelectProfileGroupSettingByPgId(string profileGroupSettingModelId)
        {
            using (var dbEntities = new awWindowsAgentProviderDbEntities(_helper))
            {
                var collections = dbEntities.profileGroupSettings.Where(pgs => pgs.profileGpId == profileGroupSettingModelId);
                var pocoList = new List<ProfileGroupSettingModel>();
                foreach (var collection in collections)
                {
                    var poco = MapEntitytoPOCO(collection);
                    pocoList.Add(poco);
                }
                return pocoList.ToArray();
            }
        }

        /// <summary>
        /// Select all the profile group settings
        /// </summary>
        /// <returns>List of Profile group settings</returns>
        public IList<ProfileGroupSettingModel> GetAllProfileGroupSettings()
        {
            using (var dbEntities = new awWindowsAgentProviderDbEntities(_helper))
            {
                // Make sure that the records are materialized
                var entities = dbEntities.profileGroupSettings.Select(entity => entity);
                var profileGroupSettingCollection = new List<ProfileGroupSettingModel>();
                foreach (var entity in entities)
                    profileGroupSettingCollection.Add(MapEntitytoPOCO(entity));
                return profileGroupSettingCollection;
            }
        }

        #region Private Methods

        private profileGroupSetting MapPOCOtoEntity(ProfileGroupSettingModel profileGroupSettingModel)
        {
            return new profileGroupSetting
            {
                profileGpSettingsId = profileGroupSettingModel.Id,
                name = profileGroupSettingModel.Name,
                profileGpId = profileGroupSettingModel.ProfileGroupId,
                value = profileGroupSettingModel.Value
            };
        }

        private ProfileGroupSettingModel MapEntitytoPOCO(profileGroupSetting profilexEntity)
        {
            if (profilexEntity == null)
                return null;
            return new ProfileGroupSettingModel
            {
                Id = profilexEntity.profileGpSettingsId,
                Name = profilexEntity.name,
                ProfileGroupId = profilexEntity.profileGpId,
                Value = profilexEntity.value
            };
        }

        #endregion
    }
}
