/*
 * Reads and writes profile group rows in the agent's SQLite store through the
 * awWindowsAgentProviderDbEntities context, converting between the profileGroup entity and
 * ProfileGroupModel. Each public method opens its own short-lived context. The writing methods
 * wrap that context in Helper.AgentDatabaseSemaphore and release it in a finally block, so an
 * exception cannot leave it held. Saving deletes first and then upserts, keyed on the group id.
 * The delete takes the semaphore on its own before the save waits for it. UpdateProfileContext
 * recomputes each row's stored execution context from its type, and for certificate groups it
 * reads their settings through ProfileGroupSettingProvider.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Migrations;
using System.Linq;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Utilities.GenericHelper;
using Core.Model;
using Microsoft.Extensions.Logging;
using Provider.Helpers;
using Helper = Provider.Helpers.Helper;
using Storage.Common;
using EvviNo.Hub.Logging;

namespace Provider.SqlLite
{
    public class ProfileGroupProvider
    {
        /// <summary>
        /// Passed to every awWindowsAgentProviderDbEntities this class creates; each method builds
        /// a fresh context from it rather than keeping one open.
        /// </summary>
        private readonly IHelper _helper;
        /// <summary>
        /// Only SaveProfileGroupAsync writes to it, to record a failed delete before the save.
        /// </summary>
        private readonly ILogger<ProfileGroupProvider> logger;

        /// <summary>
        /// Supplies a logger from Log.CreateLogger, so callers need pass only the helper.
        /// </summary>
        public ProfileGroupProvider(IHelper helper)
            : this(helper, Log.CreateLogger<ProfileGroupProvider>())
        {
        }

        public ProfileGroupProvider(IHelper helper, ILogger<ProfileGroupProvider> logger)
        {
            _helper = helper;
            this.logger = logger;
        }

        /// <summary>
        /// Saves the Profile group using a SQLite database Repository
        /// </summary>
        /// <param name="profileGroupModel">Profile group information as POCO</param>
        /// <returns>bool true - saved successfully/false - failed</returns>
        public async Task<bool> SaveProfileGroupAsync(ProfileGroupModel profileGroupModel)
        {
            // A null model is rejected here, before any database work or semaphore wait.
            Enforce.NotNull(profileGroupModel, nameof(profileGroupModel));
            var profileGroupEntity = MapPocOtoEntity(profileGroupModel);
            try
            {
                // Clears any existing row with the same PGID first. DeleteProfileGroupAsync waits
                // on and releases the semaphore itself, so it has to run before this method
                // acquires the semaphore below.
                await DeleteProfileGroupAsync(profileGroupEntity.PGID).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                // A failed delete is logged and swallowed so the save still goes ahead; the
                // AddOrUpdate that follows then upserts over whatever row remains.
                logger.LogError(exception, "Failed to delete profile grp with id {pgid}", profileGroupEntity.PGID);
            }

            await Helper.AgentDatabaseSemaphore
                .WaitAsync()
                .ConfigureAwait(false);

            try
            {
                using (var dbEntities = new awWindowsAgentProviderDbEntities(_helper))
                {
                    // AddOrUpdate with no key expression matches on the entity's primary key,
                    // inserting when no row matches and updating otherwise.
                    dbEntities.profileGroups.AddOrUpdate(profileGroupEntity);
                    // True only when at least one row was written; zero affected rows gives false
                    // rather than an exception.
                    return await dbEntities.SaveChangesAsync() > 0;
                }
            }
            finally
            {
               Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Deletes the Profile group using a SQLite database Repository by profile group ID
        /// </summary>
        /// <param name="profileGroupId">Profile group ID</param>
        /// <returns>bool true - Deleted successfully/false - Profile group deletion failed</returns>
        public async Task<bool> DeleteProfileGroupAsync(string profileGroupId)
        {
            await Helper.AgentDatabaseSemaphore
                .WaitAsync()
                .ConfigureAwait(false);

            try
            {
                using (var dbEntities = new awWindowsAgentProviderDbEntities(_helper))
                {
                    // Every row with this PGID is marked for removal; an id with no rows leaves
                    // nothing to save, so the method returns false.
                    foreach (var item in dbEntities.profileGroups.Where(pg => pg.PGID == profileGroupId))
                        dbEntities.profileGroups.Remove(item);
                    return await dbEntities.SaveChangesAsync() > 0;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Deletes the Profile groups using a SQLite database Repository by profile ID
        /// </summary>
        /// <param name="profileId">Profile ID</param>
        /// <returns>bool true - Deleted successfully/false - Profile group deletion failed</returns>
        public bool DeleteProfileGroupByProfileId(string profileId)
        {
            // Blocking counterpart of the async delete, matching on profileId so that all groups
            // of one profile are removed in a single SaveChanges.
            Helper.AgentDatabaseSemaphore
                .Wait();

            try
            {
                using (var dbEntities = new awWindowsAgentProviderDbEntities(_helper))
                {
                    foreach (var item in dbEntities.profileGroups.Where(pg => pg.profileId == profileId))
                        dbEntities.profileGroups.Remove(item);
                    return dbEntities.SaveChanges() > 0;
                }
            }
            finally
            {
               Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Selects the Profile group information using a SQLite database Repository
        /// </summary>
        /// <param name="profileGroupId">Profile group ID</param>
        /// <returns>Profile group information as POCO</returns>
        public ProfileGroupModel SelectProfileGroup(string profileGroupId)
        {
            // FirstOrDefault yields null when no row has this PGID, and MapEntitytoPoco passes
            // that null straight back to the caller.
            using (var dbEntities = new awWindowsAgentProviderDbEntities(_helper))
            {
                return MapEntitytoPoco(dbEntities.profileGroups.Where(pg => pg.PGID == profileGroupId).FirstOrDefault());
            }    
        }

        /// <summary>
        /// Selects the Profile group information using a SQLite database Repository
        /// </summary>
        /// <param name="profileId">Profile group ID</param>
        /// <returns>Profile group information as POCO array</returns>
        public ProfileGroupModel[] SelectProfileGroups(string profileId)
        {
            using (var dbEntities = new awWindowsAgentProviderDbEntities(_helper))
            {
                // ToArray runs the query while the context is still open, so mapping works on
                // loaded entities; a profile with no groups gives an empty array.
                return MapEntitytoPocOs(dbEntities.profileGroups.Where(pg => pg.profileId == profileId).ToArray());
            }
        }

        /// <summary>
        /// Select all the profile group settings
        /// </summary>
        /// <returns>List of Profile group settings</returns>
        public IList<ProfileGroupModel> GetAllProfileGroupSettings()
        {
            using (var dbEntities = new awWindowsAgentProviderDbEntities(_helper))
            {
                // Make sure that the records are materialized
                var entities = dbEntities.profileGroups.Select(entity => entity);
                // The list is filled inside the using block, so every row is read before the
                // context is disposed.
                var profileGroupSettingCollection = new List<ProfileGroupModel>();
                foreach (var entity in entities)
                    profileGroupSettingCollection.Add(MapEntitytoPoco(entity));
                return profileGroupSettingCollection;
            }
        }

        public ProfileGroupModel[] SelectProfileGroupsByType(string profileType)
        {
            using (var dbEntities = new awWindowsAgentProviderDbEntities(_helper))
            {
                // Same shape as SelectProfileGroups, but filtered on the type column instead of
                // profileId.
                return MapEntitytoPocOs(dbEntities.profileGroups.Where(pg => pg.type == profileType).ToArray());
            }
        }

        public bool UpdateProfileGroupUserId(string oldUserId, string newUserId)
        {
            Helper.AgentDatabaseSemaphore
                .Wait();

            try
            {
                using (var dbEntities = new awWindowsAgentProviderDbEntities(_helper))
                {
                    // Each matching row gets the new id; if no row has oldUserId, SaveChanges
                    // affects nothing and false is returned.
                    foreach (var item in dbEntities.profileGroups
                        .Where(pg => pg.UserID == oldUserId))
                    {
                        item.UserID = newUserId;
                        dbEntities.profileGroups.AddOrUpdate(item);
                    }
                    return dbEntities.SaveChanges() > 0;
                }
            }
            finally
            {
               Helper.AgentDatabaseSemaphore.Release();
            }
        }

        public bool UpdateProfileContext()
        {
            Helper.AgentDatabaseSemaphore
                .Wait();

            try
            {
                using (var dbEntities = new awWindowsAgentProviderDbEntities(_helper))
                {
                    var profileGroupCollections = dbEntities.profileGroups.Select(pex => pex);

                    foreach (var profileGroup in profileGroupCollections)
                    {
                        // Rows are classified by whether their type appears in the user list, the
                        // device list, both or neither: user only gives User, device only gives
                        // Device, neither falls to the final else and gives User, and both is
                        // resolved further below.
                        if (ProfileConstants.UserProfiles.Contains(profileGroup.type) && !ProfileConstants.DeviceProfiles.Contains(profileGroup.type))
                        {
                            profileGroup.ProfileGroupType = Convert.ToInt32(ProfileExecutionContext.User);
                        }
                        else if (!ProfileConstants.UserProfiles.Contains(profileGroup.type) && ProfileConstants.DeviceProfiles.Contains(profileGroup.type))
                        {
                            profileGroup.ProfileGroupType = Convert.ToInt32(ProfileExecutionContext.Device);
                        }
                        else if (ProfileConstants.UserProfiles.Contains(profileGroup.type) && ProfileConstants.DeviceProfiles.Contains(profileGroup.type))
                        {
                            // Certificate profile dupes
                            if (profileGroup.type.Equals("com.lanvaren.winrt.certificate"))
                            {
                                // SelectProfileGroupSettingByPgId opens its own context and does
                                // not wait on AgentDatabaseSemaphore, so calling it while this
                                // method holds the semaphore does not block on it.
                                var profileGroupSettingProvider = new ProfileGroupSettingProvider(_helper);
                                var profileGroupSettings = profileGroupSettingProvider.SelectProfileGroupSettingByPgId(profileGroup.PGID);
                                foreach (var setting in profileGroupSettings)
                                {
                                    if (setting.Name.Equals("StoreLocation"))
                                    {
                                        // An unparsable value leaves result at 0 and maps to User;
                                        // only a StoreLocation of exactly 2 gives Device, so "2"
                                        // gives Device while "1" or "abc" give User. A certificate
                                        // group with no StoreLocation setting keeps its previous
                                        // ProfileGroupType.
                                        int.TryParse(setting.Value, out int result);
                                        profileGroup.ProfileGroupType = result == 2 ? Convert.ToInt32(ProfileExecutionContext.Device) : Convert.ToInt32(ProfileExecutionContext.User);
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                profileGroup.ProfileGroupType = Convert.ToInt32(ProfileExecutionContext.User);
                            }
                        }
                        else
                        {
                            profileGroup.ProfileGroupType = Convert.ToInt32(ProfileExecutionContext.User);
                        }
                        // Marks the row for update; all rows are committed together by the single
                        // SaveChanges after the loop.
                        dbEntities.profileGroups.AddOrUpdate(profileGroup);
                    }
                    return dbEntities.SaveChanges() > 0;
                }
            }
            finally
            {
               Helper.AgentDatabaseSemaphore.Release();
            }
        }

        #region Private Methods

        /// <summary>
        /// The enum is stored as its integer value through Convert.ToInt32, which MapEntitytoPoco
        /// reverses.
        /// </summary>
        private static profileGroup MapPocOtoEntity(ProfileGroupModel profileGroupModel)
        {
            return new profileGroup
            {
                PGID = profileGroupModel.Id,
                name = profileGroupModel.Name,
                type = profileGroupModel.Type,
                profileId = profileGroupModel.ProfileId,
                UserID = profileGroupModel.UserId,
                ProfileGroupType = Convert.ToInt32(profileGroupModel.ProfileExecutionContext)
            };
        }

        private static ProfileGroupModel MapEntitytoPoco(profileGroup profilGroupEntity)
        {
            if (profilGroupEntity == null)
                return null;
            // ProfileGroupType is turned back into the enum by parsing its numeric string: a
            // stored 1 becomes "1" and then the member whose value is 1. Enum.Parse accepts a
            // numeric string even when no member has that value.
            return new ProfileGroupModel
            {
                Id = profilGroupEntity.PGID,
                Name = profilGroupEntity.name,
                ProfileId = profilGroupEntity.profileId,
                Type = profilGroupEntity.type,
                UserId = profilGroupEntity.UserID,
                ProfileExecutionContext = (ProfileExecutionContext)Enum.Parse(typeof(ProfileExecutionContext), profilGroupEntity.ProfileGroupType.ToString())
            };
        }

        private static ProfileGroupModel[] MapEntitytoPocOs(IEnumerable<profileGroup> profilGroupEntities)
        {
            if (profilGroupEntities != null)
            {
                // The array is sized once from Count() and then filled in enumeration order; a
                // null element maps to a null slot.
                var profileGroupCollection = new ProfileGroupModel[profilGroupEntities.Count()];
                var index = 0;
                foreach (var profilGroupEntity in profilGroupEntities)
                {
                    profileGroupCollection[index++] = MapEntitytoPoco(profilGroupEntity);
                }
                return profileGroupCollection;
            }
            // A null collection gives an empty array, never null.
            return new ProfileGroupModel[0];
        }

        #endregion
    }
}
