/*
 * Keeps the mapping between user SIDs and user UUIDs, with an active or inactive status on each
 * entry, and answers which user is currently active. Every public call opens its own storage
 * context from the database context and disposes it on return. Making a user active first marks
 * every currently active entry inactive, so saving an active entry or calling SetActiveAsync ends
 * with no other entry active. Reads of the active user take the first active match. The private
 * deactivation helper either reuses a caller's context or opens and disposes one itself.
 */
namespace Provider.LiteDB
{
    using Core;
    using Core.Model;
    using Core.Provider;
    using Microsoft.Extensions.Logging;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Storage.Contexts;

    /// <summary>
    /// User Map Provider for LiteDb.
    /// </summary>
    /// <seealso cref="Core.Provider.IUserMapProvider" />
    public class UserMapProvider : IUserMapProvider
    {
        private readonly IDbContext dbContext;

        private readonly ILogger<UserMapProvider> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserMapProvider"/> class.
        /// </summary>
        /// <param name="dbContext">The database context.</param>
        /// <param name="logger">The logger.</param>
        public UserMapProvider(IDbContext dbContext, ILogger<UserMapProvider> logger)
        {
            this.dbContext = dbContext;
            this.logger = logger;
        }

        /// <inheritdoc/>
        public async Task<bool> SaveUserMappingAsync(UserMapModel model)
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                if (model.Status == UserState.Active)
                {
                    // No context is passed here, so the helper opens and disposes a second context
                    // while the outer one is still open. Deactivation finishes before the upsert,
                    // so the entry saved next is not deactivated along with the others.
                    await this.DeactivateActiveUserAsync();
                }

                this.logger.LogInformation("Upserting user map entry. userUuid: {uuid}", model.UserUuid);

                return await storageContext.UserMapRepository.UpsertAsync(model);
            }
        }

        /// <inheritdoc/>
        public async Task<bool> SaveUserMappingsAsync(IList<UserMapModel> models)
        {
            using (var disposableContext = this.dbContext.GetAsyncStorageContext())
            {
                // This bulk path does not deactivate other users, so saving several active entries
                // here can leave more than one active. The result is true whenever the returned
                // count is zero or more.
                return await disposableContext.UserMapRepository.UpsertManyAsync(models).ConfigureAwait(false) >= 0;
            }
        }

        /// <inheritdoc/>
        public async Task<string> GetActiveUserSidAsync()
        {
            UserMapModel model = await this.GetActiveUserModelAsync();
            // Null when no entry is active.
            return model?.UserSid;
        }

        /// <inheritdoc/>
        public async Task<string> GetActiveUserUuidAsync()
        {
            UserMapModel model = await this.GetActiveUserModelAsync();
            return model?.UserUuid;
        }

        /// <inheritdoc/>
        public async Task<string> GetUserUuidAsync(string sid)
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                var userMaps = await storageContext.UserMapRepository.GetManyAsync(pex => pex.UserSid == sid && pex.Status == UserState.Active);
                // Only active entries match, so an inactive mapping for this SID yields null
                // rather than its UUID.
                return userMaps.FirstOrDefault()?.UserUuid;
            }
        }

        /// <inheritdoc/>
        public async Task<UserMapModel> GetModelForUserSidAsync(string sid)
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                IEnumerable<UserMapModel> userMaps = await storageContext.UserMapRepository.GetManyAsync(pex => pex.UserSid == sid);
                // Unlike GetUserUuidAsync, status is ignored here, so an inactive entry can be
                // returned; the first match wins if several share the SID.
                return userMaps.FirstOrDefault();
            }
        }

        /// <inheritdoc/>
        public async Task<bool> IsSessionValidAsync(string sid)
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                IEnumerable<UserMapModel> userMaps = await storageContext.UserMapRepository.GetManyAsync(pex => pex.UserSid == sid && pex.Status == UserState.Active);
                return userMaps.Any();
            }
        }

        /// <inheritdoc/>
        public async Task UpdateNonActiveUserStatusAsync(string activeUserSid)
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                // Every entry whose SID differs is marked inactive whatever its current status,
                // and the active user's own entry is left unchanged. Each change is a separate
                // update.
                IEnumerable<UserMapModel> userMaps = await storageContext.UserMapRepository.GetManyAsync(pex => pex.UserSid != activeUserSid);
                foreach (UserMapModel item in userMaps)
                {
                    this.logger.LogInformation("Deactivating user. userUuid: {uuid}", item.UserUuid);

                    item.Status = UserState.Inactive;
                    await storageContext.UserMapRepository.UpdateAsync(item);
                }
            }
        }

        /// <inheritdoc/>
        public async Task SetActiveAsync(string sid)
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                // The outer context is passed in, so the helper reuses it and leaves its disposal
                // to this using block.
                await this.DeactivateActiveUserAsync(storageContext);

                var userMaps = await storageContext.UserMapRepository.GetManyAsync(entity => entity.UserSid.Equals(sid));
                var userMap = userMaps.FirstOrDefault();
                // If no entry has this SID, the method ends with no user active, because
                // deactivation has already run.
                if (userMap != null)
                {
                    userMap.Status = UserState.Active;

                    this.logger.LogInformation("Setting user to active. userUuid: {uuid}", userMap.UserUuid);

                    await storageContext.UserMapRepository.UpsertAsync(userMap);
                }
            }
        }

        /// <inheritdoc/>
        public async Task<UserMapModel> GetActiveUserModelAsync()
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                var userMaps = await storageContext.UserMapRepository.GetManyAsync(entity => entity.Status == UserState.Active);
                return userMaps.FirstOrDefault();
            }
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<UserMapModel>> GetAllUserMappingsAsync()
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                return await storageContext.UserMapRepository.GetAllAsync();
            }
        }

        /// <inheritdoc/>
        public async Task<string> GetUserSidAsync(Guid userUuid)
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                var usermap = await storageContext.UserMapRepository.GetUserByUserUuidAsync(userUuid).ConfigureAwait(false);
                // An unknown UUID yields an empty string rather than null, unlike the other
                // lookups in this class.
                return usermap == null ? string.Empty : usermap.UserSid;
            }
        }

        /// <summary>
        /// Deactivates every active entry. existingStorageContext may be null, in which case a
        /// context is opened here and disposed in the finally block.
        /// </summary>
        private async Task DeactivateActiveUserAsync(ILiteDbContextAsync existingStorageContext = null)
        {
            ILiteDbContextAsync storageContext = null;
            try
            {
                storageContext = (existingStorageContext != null) ? existingStorageContext : this.dbContext.GetAsyncStorageContext();
                var userMaps = await storageContext.UserMapRepository.GetManyAsync(pex => pex.Status == UserState.Active);

                // The matches are copied to a list before the loop, so the updates run over a
                // fixed set of entries.
                var usermapList = userMaps.ToList();
                foreach (UserMapModel item in usermapList)
                {
                    this.logger.LogInformation("Deactivating user. userUuid: {uuid}", item.UserUuid);

                    item.Status = UserState.Inactive;
                    await storageContext.UserMapRepository.UpdateAsync(item).ConfigureAwait(false);
                }
            }
            finally
            {
                // Only a context opened here is disposed; a borrowed one still belongs to the
                // caller.
                if (existingStorageContext == null)
                {
                    storageContext?.Dispose();
                }
            }
        }
    }
}
