/*
 * Reads, saves and deletes baseline status records, opening a fresh storage context in every
 * method that is disposed when that method returns. Baseline ids arrive as strings and are parsed
 * into Guids before the query, so a malformed id throws before anything is read or deleted. Saves
 * go through upsert, and the bulk methods report success whenever the repository's count is zero
 * or more.
 */
using System.Linq;

namespace Provider.LiteDB
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Core.Model;
    using Core.Provider;
    using Microsoft.Extensions.Logging;
    using Storage.Common;

    /// <summary>
    /// <see cref="IBaselineStatusProvider" /> implementation for LiteDb
    /// </summary>
    public class BaselineStatusProvider : IBaselineStatusProvider
    {
        private readonly IDbContext dbContext;
        private readonly ILogger logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="BaselineStatusProvider"/> class.
        /// </summary>
        /// <param name="dbContext"> dbcontext object to get context from data base</param>
        public BaselineStatusProvider(IDbContext dbContext, ILogger<BaselineStatusProvider> logger)
        {
            this.dbContext = dbContext;
            this.logger = logger;
        }

        /// <inheritdoc />
        public async Task<bool> DeleteBaselineStatusAsync(string baselineId)
        {
            using var storageContext = this.dbContext.GetAsyncStorageContext();

            // Guid.Parse throws on a null or malformed id; the context opened above is still
            // disposed as the exception leaves the method.
            Guid baselineGuid = Guid.Parse(baselineId);
           
            var records = await storageContext.BaselineStatusRepository.GetManyAsync(entity => entity.BaselineId == baselineGuid);
            
            // With no matching records an empty list is passed, and a count of zero still yields
            // true, so deleting an unknown baseline reports success.
            int deleteCount = await storageContext.BaselineStatusRepository.DeleteManyAsync(records.ToList());
            return deleteCount >= 0;
        }

        public async Task<bool> DeleteBaselineStatusesAsync(IList<string> baselineIds)
        {
            using var storageContext = this.dbContext.GetAsyncStorageContext();

            // The HashSet drops duplicate ids and gives fast Contains checks inside the query
            // predicate; one malformed id in the list throws here, so no record is deleted.
            var baselineGuids = baselineIds.Select(Guid.Parse).ToHashSet();

            var records = await storageContext.BaselineStatusRepository.GetManyAsync(entity => baselineGuids.Contains(entity.BaselineId));
            
            int deleteCount = await storageContext.BaselineStatusRepository.DeleteManyAsync(records.ToList());
            return deleteCount >= 0;
        }

        /// <inheritdoc />
        public async Task<BaselineStatusModel> GetBaselineStatusAsync(string baselineId)
        {
            using var storageContext = this.dbContext.GetAsyncStorageContext();
            Guid baselineGuid = Guid.Parse(baselineId);
            var records = await storageContext.BaselineStatusRepository.GetManyAsync(e => e.BaselineId == baselineGuid);
            // SingleOrDefault returns null when nothing matches but throws if two records share
            // the same baseline Guid, so the store is expected to hold at most one status per
            // baseline.
            return records.SingleOrDefault();
        }

        /// <inheritdoc />
        public async Task<List<BaselineStatusModel>> GetBaselineStatusesAsync()
        {
            using var storageContext = this.dbContext.GetAsyncStorageContext();
            var records = await storageContext.BaselineStatusRepository.GetAllAsync();
            return records.ToList();
        }

        /// <inheritdoc />
        public async Task<List<BaselineStatusModel>> GetNonRemovedBaselineStatusesAsync()
        {
            using var storageContext = this.dbContext.GetAsyncStorageContext();
            // Every record is returned except those whose Status is CONFIRMED_REMOVAL.
            var records = await storageContext.BaselineStatusRepository.GetManyAsync(e => e.Status != Status.CONFIRMED_REMOVAL);
            return records.ToList();
        }

        /// <inheritdoc />
        public async Task<bool> SaveBaselineStatusAsync(List<BaselineStatusModel> baselineStatuses)
        {
            Enforce.NotNull(baselineStatuses, nameof(baselineStatuses));

            using var storageContext = this.dbContext.GetAsyncStorageContext();
            var result = await storageContext.BaselineStatusRepository.UpsertManyAsync(baselineStatuses);
            return result >= 0;
        }

        /// <inheritdoc />
        public async Task<bool> SaveBaselineStatusAsync(BaselineStatusModel baselineStatus)
        {
            Enforce.NotNull(baselineStatus, nameof(baselineStatus));
            // Id and BaselineId are separate fields, so both are logged to tell the record apart
            // from the baseline it describes.
            this.logger.LogDebug("Saving baseline with id: {ID}, uuid: {UUID}", baselineStatus.Id, baselineStatus.BaselineId);

            using var storageContext = this.dbContext.GetAsyncStorageContext();
            // Unlike the list overload, the repository's own boolean result is returned unchanged.
            return await storageContext.BaselineStatusRepository.UpsertAsync(baselineStatus);
        }
    }
}
