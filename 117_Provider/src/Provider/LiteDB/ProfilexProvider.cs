/*
 * Stores profile records and reads them back as the set visible to one user. Every method opens
 * its own storage context and disposes it in a finally block or a using block. Most lookups go
 * through the private GetAllProfilesForUserAsync helpers. These keep records whose ProfileContext
 * is blank or "Device", matched in any letter case, and add "User" records only when their UserSid
 * equals the caller's sid. The single-record save first deletes the visible records that share its
 * UniqueId, then upserts. The batch saves and the user-id migration upsert directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.Logging;
using Storage.Common;
using Storage.Contexts;
using EvviNo.Hub.Logging;

namespace Provider.LiteDB
{
    /// <summary>
    /// Profile record provider backed by the storage contexts that IDbContext hands out.
    /// </summary>
    public class ProfilexProvider : IProfilexProvider
    {
        private readonly IDbContext dbContext;

        public ProfilexProvider(IDbContext dbContext)
        {
            this.dbContext = dbContext;
        }

        /// <summary>
        /// Entries are saved per profile per user
        /// </summary>
        /// <param name="profilexModel"></param>
        /// <returns></returns>
        public async Task<bool> SaveProfilexAsync(ProfilexModel profilexModel)
        {
            Enforce.NotNull(profilexModel, nameof(profilexModel));
            try
            {
                // A failed delete is logged and swallowed so the upsert still runs. In that case
                // an older record with the same UniqueId may remain next to the new one.
                await this.DeleteProfilexByUdidAsync(profilexModel.UniqueId, profilexModel.UserSid).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Log.Logger.LogError(e, "Failed to delete profile with uniqueId {UniqueId} and {CurrentUserSid}", profilexModel.UniqueId, profilexModel.UserSid);
            }

            // This context is opened only after the delete, which opens and disposes contexts of
            // its own through the helper.
            var storageContext = dbContext.GetAsyncStorageContext();
            try
            {
                return await storageContext.ProfilexRepository.UpsertAsync(profilexModel).ConfigureAwait(false);
            }
            finally
            {
                storageContext?.Dispose();
            }
        }

        /// <summary>
        /// The batch save does no prior delete. It reports success whenever the repository's row
        /// count is not negative, so an empty list or zero changed rows still returns true.
        /// </summary>
        public async Task<bool> SaveProfilexAsync(IList<ProfilexModel> models)
        {
            var storageContext = this.dbContext.GetAsyncStorageContext();
            try
            {
                var rowCount = await storageContext.ProfilexRepository.UpsertManyAsync(models).ConfigureAwait(false);
                return rowCount >= 0;
            }
            finally
            {
                storageContext?.Dispose();
            }
        }

        public async Task<bool> DeleteProfilexAsync(string profilexModelId, string userSid)
        {
            var storageContext = this.dbContext.GetAsyncStorageContext();
            try
            {
                // Ids are collected by CompositeKey equality with no user filtering here; the
                // userSid is passed to the repository delete with them.
                var ids = (await storageContext.ProfilexRepository.GetManyAsync(pex => pex.CompositeKey == profilexModelId)).Select(pgs => pgs.CompositeKey).ToList();
                
                var rowCount = await storageContext.ProfilexRepository.DeleteProfilexAsync(ids, userSid).ConfigureAwait(false);
                // Returns true only when at least one row was deleted. A key that matches nothing
                // returns false.
                return rowCount > 0;
            }
            finally
            {
                storageContext?.Dispose();
            }
        }

        public async Task<bool> DeleteProfilexByUdidAsync(string profileUdid, string userSid)
        {
            // Only records visible to this user are targeted: Device or blank-context records with
            // the UniqueId, plus this user's User-context records. If none match, an empty id list
            // is passed to the delete and the result is false.
            var ids = (await this.GetAllProfilesForUserAsync(pex => pex.UniqueId == profileUdid, userSid).ConfigureAwait(false))
                .Select(p => p.CompositeKey)
                .ToList();
            var storageContext = this.dbContext.GetAsyncStorageContext();
            try
            {
                var rowCount = await storageContext.ProfilexRepository.DeleteProfilexAsync(ids, userSid).ConfigureAwait(false);
                return rowCount > 0;
            }
            finally
            {
                storageContext?.Dispose();
            }
        }

        /// <summary>
        /// Moves every record whose UserId equals oldUserId to newUserId. How the sid is updated
        /// depends on each record's own context logic in the model.
        /// </summary>
        public async Task<bool> UpdateProfileUserIdAsync(string oldUserId, string newUserId, string newUserSid)
        {
            var storageContext = this.dbContext.GetAsyncStorageContext();
            try
            {
                var profilexModels = await storageContext
                    .ProfilexRepository
                    .GetManyAsync(pex => pex.UserId == oldUserId)
                    .ConfigureAwait(false);
                foreach (var profilex in profilexModels)
                {
                    profilex.UserId = newUserId;
                    profilex.SetUserSidIfUserContextProfileOrDefault(newUserSid);
                }

                // With no matching records, this upserts an empty list and still returns true,
                // because only a negative row count means failure.
                var rowCount = await storageContext.ProfilexRepository.UpsertManyAsync(profilexModels).ConfigureAwait(false);
                return rowCount >= 0;
            }
            finally
            {
                storageContext?.Dispose();
            }
        }

        public async Task<ProfilexModel> SelectProfileGroupAsync(string profilexModelId, string userSid)
        {
            // SingleOrDefault returns null when nothing matches and throws when two or more
            // visible records match. For example, a Device record and this user's User record with
            // the same CompositeKey would both pass the filter and cause the throw.
            var profileGroups = await this.GetAllProfilesForUserAsync(pex => pex.CompositeKey == profilexModelId, userSid).ConfigureAwait(false);
            
            return profileGroups.SingleOrDefault();
        }

        public async Task<ProfilexModel> SelectProfileByUdidAsync(string profilexUdid, string userSid)
        {
            var profileGroups = await this.GetAllProfilesForUserAsync(p => p.UniqueId == profilexUdid, userSid).ConfigureAwait(false);
            
            return profileGroups.SingleOrDefault();
        }

        public async Task<ProfilexModel> SelectProfileByUuidAsync(string profileUuid, string userSid)
        {
            var profile = await this.GetAllProfilesForUserAsync(pex => pex.ProfileUuid == profileUuid, userSid)
            .ConfigureAwait(false);
            
            return profile.SingleOrDefault();
        }

        /// <summary>
        /// With loadOnlyDeviceProfiles set, userSid is ignored and only records whose
        /// ProfileContext is exactly "Device", with case-sensitive equality, are returned. The
        /// user-filtered helper instead compares case-insensitively and also includes blank
        /// contexts.
        /// </summary>
        public async Task<ProfilexModel[]> SelectAllProfilexAsync(string userSid, bool loadOnlyDeviceProfiles = false)
        {
            var storageContext = this.dbContext.GetAsyncStorageContext();
            try
            {
                IEnumerable<ProfilexModel> profiles;
                if (loadOnlyDeviceProfiles)
                {
                    profiles = await storageContext.ProfilexRepository
                        .GetManyAsync(x => x.ProfileContext == "Device")
                        .ConfigureAwait(false);
                }
                else
                {
                    // This branch leaves the context opened above unused and goes through the
                    // helper, which opens its own.
                    profiles = await this.GetAllProfilesForUserAsync(userSid).ConfigureAwait(false);
                }
                
                return profiles.ToArray();
            }
            finally
            {
                storageContext?.Dispose();
            }
        }

        /// <summary>
        /// No visibility filtering is applied. The query is awaited inside the using block, so the
        /// context is still open while it runs.
        /// </summary>
        public async Task<IEnumerable<ProfilexModel>> GetAllProfilesAsyncForAllUsersAsync()
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                return await storageContext.ProfilexRepository.GetAllAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Visibility filter: first all blank or Device records, then User records with a matching
        /// sid, with other contexts dropped. For example, records with contexts "device", "User"
        /// (sid S1), "User" (sid S2) and "Group", requested for S1, give [device record, S1
        /// record].
        /// </summary>
        private async Task<List<ProfilexModel>> GetAllProfilesForUserAsync(Expression<Func<ProfilexModel, bool>> filter, string userSid)
        {
            var storageContext = this.dbContext.GetAsyncStorageContext();
            try
            {
                // The filter runs in the repository query; the visibility rules are then applied
                // in memory to its results.
                var profilexModels = (await storageContext.ProfilexRepository
                    .GetManyAsync(filter)
                    .ConfigureAwait(false)).ToList();
                var currentUserAndContextModels = profilexModels
                    .Where(p => string.IsNullOrWhiteSpace(p.ProfileContext) || "Device".Equals(p.ProfileContext, StringComparison.OrdinalIgnoreCase))
                    .ToList();
                currentUserAndContextModels.AddRange(profilexModels
                    .Where(p => "User".Equals(p.ProfileContext, StringComparison.OrdinalIgnoreCase)
                                && p.UserSid == userSid)
                    .ToList());
                
                return currentUserAndContextModels;
            }
            finally
            {
                storageContext?.Dispose();
            }
        }

        /// <summary>
        /// Same visibility rules as the overload above, but applied to every stored record, because
        /// all rows are loaded before filtering.
        /// </summary>
        private async Task<List<ProfilexModel>> GetAllProfilesForUserAsync(string userSid)
        {
            var storageContext = this.dbContext.GetAsyncStorageContext();
            try
            {
                var profilexModels = (await storageContext.ProfilexRepository
                    .GetAllAsync()
                    .ConfigureAwait(false)).ToList();
                var currentUserAndContextModels = profilexModels
                    .Where(p => string.IsNullOrWhiteSpace(p.ProfileContext) || "Device".Equals(p.ProfileContext, StringComparison.OrdinalIgnoreCase))
                    .ToList();
                currentUserAndContextModels.AddRange(profilexModels
                    .Where(p => "User".Equals(p.ProfileContext, StringComparison.OrdinalIgnoreCase)
                                && p.UserSid == userSid)
                    .ToList());
                
                return currentUserAndContextModels;
            }
            finally
            {
                storageContext?.Dispose();
            }
        }
    }
}
