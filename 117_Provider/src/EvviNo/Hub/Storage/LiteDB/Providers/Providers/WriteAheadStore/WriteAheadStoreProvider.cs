/*
 * Keeps write-ahead entries keyed by payload type plus deduplication key, so writing an entry
 * whose pair is already stored replaces its payload instead of adding a row. All four methods take
 * one static semaphore shared by every instance and open a storage context while holding it. They
 * release the semaphore only when they acquired it. Failures are logged and turned into a false or
 * empty result instead of being thrown. Single and batch upserts keep the stored record and copy
 * only PayloadData onto it, while deletes first read the matching rows and then remove them.
 */
namespace EvviNo.Hub.Storage.LiteDB.Providers.Providers.WriteAheadStore
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Threading;
    using System.Threading.Tasks;

    using Microsoft.Extensions.Logging;

    using Provider.LiteDB;

    using global::Storage.Contexts;
    using global::Storage.Repositories;

    using Core.Model;
    using Core.Provider;

    /// <summary>
    /// LiteDB implementation of the WAS provider — handles deduplication etc
    /// </summary>
    public class WriteAheadStoreProvider : IWriteAheadStoreProvider
    {
        /// <summary>
        /// Shared concurrency lock for all WAS service instances.
        /// </summary>
        private static readonly SemaphoreSlim LockObject = new SemaphoreSlim(initialCount: 1, maxCount: 1);

        /// <summary>
        /// Each method opens its own storage context from this and disposes it before releasing the
        /// semaphore.
        /// </summary>
        private readonly IDbContext dbContext;
        /// <summary>
        /// Receives the error logs written by the catch blocks, plus a debug line for an empty
        /// batch.
        /// </summary>
        private readonly ILogger<WriteAheadStoreProvider> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="WriteAheadStoreProvider"/> class.
        /// </summary>
        /// <param name="dbContext">DB Context.</param>
        /// <param name="logger">Logger Instance.</param>
        public WriteAheadStoreProvider(IDbContext dbContext, ILogger<WriteAheadStoreProvider> logger)
        {
            this.dbContext = dbContext;
            this.logger = logger;
        }

        /// <inheritdoc/>
        public async Task<bool> UpsertAsync(WriteAheadStoreModel entry)
        {
            // Set only after WaitAsync returns, so the finally block releases the semaphore only
            // when this call holds it.
            bool lockAcquired = false;
            try
            {
                await LockObject.WaitAsync().ConfigureAwait(false);
                lockAcquired = true;

                using (var storageContext = this.dbContext.GetAsyncStorageContext())
                {
                    var existing = (await storageContext.WriteAheadStoreRepository.GetManyAsync(
                        (WriteAheadStoreModel e) =>
                            e.PayloadType == entry.PayloadType
                            && e.DeduplicationKey == entry.DeduplicationKey).ConfigureAwait(false))
                        .FirstOrDefault();

                    // An existing row keeps its own identity and other fields; only PayloadData is
                    // taken from the new entry. Without a match, the caller's entry is inserted as
                    // given.
                    if (existing != null)
                    {
                        existing.PayloadData = entry.PayloadData;
                        return await storageContext.WriteAheadStoreRepository
                            .UpdateAsync(existing).ConfigureAwait(false);
                    }

                    return await storageContext.WriteAheadStoreRepository
                        .InsertAsync(entry).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(
                    ex,
                    "[WriteAheadStore] Failed to upsert entry for PayloadType={PayloadType}, Key={DeduplicationKey}",
                    entry.PayloadType,
                    entry.DeduplicationKey);
                return false;
            }
            finally
            {
                if (lockAcquired)
                {
                    LockObject.Release();
                }
            }
        }

        /// <inheritdoc/>
        public async Task<bool> UpsertManyAsync(IEnumerable<WriteAheadStoreModel> entries)
        {
            // Null entries and entries with an empty PayloadType or DeduplicationKey are dropped
            // first. A null or fully filtered list returns true without taking the semaphore.
            var entryList = entries?
                .Where(e => e != null && !string.IsNullOrEmpty(e.PayloadType) && !string.IsNullOrEmpty(e.DeduplicationKey))
                .ToList();

            if (entryList == null || entryList.Count == 0)
            {
                this.logger.LogDebug("[WriteAheadStore] UpsertManyAsync called with no valid entries. Nothing to upsert.");
                return true;
            }

            // Within one call the last entry for a pair wins; for example, entries (A,k1,x),
            // (A,k1,y), (A,k2,z) reduce to (A,k1,y) and (A,k2,z).
            var deduped = entryList
                .GroupBy(e => (e.PayloadType, e.DeduplicationKey))
                .Select(g => g.Last());

            bool lockAcquired = false;
            try
            {
                await LockObject.WaitAsync().ConfigureAwait(false);
                lockAcquired = true;

                using (var storageContext = this.dbContext.GetAsyncStorageContext())
                {
                    // Grouping by payload type lets each type be resolved with one query over all
                    // its keys instead of one query per entry.
                    foreach (var group in deduped.GroupBy(e => e.PayloadType))
                    {
                        string payloadType = group.Key;
                        var items = group;
                        var keys = items.Select(e => e.DeduplicationKey).Distinct().ToList();

                        // Stored rows are indexed by key with ordinal comparison. If two stored
                        // rows of this type share a key, ToDictionary throws and the catch returns
                        // false.
                        Dictionary<string, WriteAheadStoreModel> existingMap = (await storageContext.WriteAheadStoreRepository.GetManyAsync(
                            (WriteAheadStoreModel e) =>
                                e.PayloadType == payloadType
                                && keys.Contains(e.DeduplicationKey)).ConfigureAwait(false)) 
                            .ToDictionary(
                                e => e.DeduplicationKey,
                                StringComparer.Ordinal);

                        var toUpdate = new List<WriteAheadStoreModel>();
                        var toInsert = new List<WriteAheadStoreModel>();

                        foreach (var item in items)
                        {
                            // A key found in storage updates that stored row with the new payload;
                            // any other key is inserted as the caller's object.
                            if (existingMap.TryGetValue(item.DeduplicationKey, out var existing))
                            {
                                existing.PayloadData = item.PayloadData;
                                toUpdate.Add(existing);
                            }
                            else
                            {
                                toInsert.Add(item);
                            }
                        }

                        // Empty lists skip the repository call. The method's true result depends
                        // only on no exception being thrown, since the counts returned here are
                        // not inspected.
                        if (toUpdate.Count > 0)
                        {
                            await storageContext.WriteAheadStoreRepository
                                .UpdateManyAsync(toUpdate).ConfigureAwait(false);
                        }

                        if (toInsert.Count > 0)
                        {
                            await storageContext.WriteAheadStoreRepository
                                .InsertManyAsync(toInsert).ConfigureAwait(false);
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "[WriteAheadStore] Failed to upsert many entries");
                return false;
            }
            finally
            {
                if (lockAcquired)
                {
                    LockObject.Release();
                }
            }
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<WriteAheadStoreModel>> GetByPayloadTypeAsync(string payloadType)
        {
            // An empty type returns nothing without taking the semaphore, and an exception during
            // the query also yields an empty sequence. Callers cannot tell either case from a type
            // with no entries.
            if (string.IsNullOrEmpty(payloadType))
            {
                return Enumerable.Empty<WriteAheadStoreModel>();
            }

            bool lockAcquired = false;
            try
            {
                await LockObject.WaitAsync().ConfigureAwait(false);
                lockAcquired = true;

                using (var storageContext = this.dbContext.GetAsyncStorageContext())
                {
                    return await storageContext.WriteAheadStoreRepository.GetManyAsync(
                        (WriteAheadStoreModel e) =>
                            e.PayloadType == payloadType).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "[WriteAheadStore] Failed to retrieve entries for PayloadType={PayloadType}", payloadType);
                return Enumerable.Empty<WriteAheadStoreModel>();
            }
            finally
            {
                if (lockAcquired)
                {
                    LockObject.Release();
                }
            }
        }

        /// <inheritdoc/>
        public async Task<bool> DeleteByDeduplicationKeysAsync(string payloadType, IEnumerable<string> deduplicationKeys)
        {
            // The keys are copied to a list once, so the query predicate below checks against a
            // fixed set. An empty type or no keys returns true without any work.
            var keySet = deduplicationKeys?.ToList();
            if (string.IsNullOrEmpty(payloadType) || keySet?.Any() != true)
            {
                return true;
            }

            bool lockAcquired = false;
            try
            {
                await LockObject.WaitAsync().ConfigureAwait(false);
                lockAcquired = true;

                using (var storageContext = this.dbContext.GetAsyncStorageContext())
                {
                    var entriesToDelete = await storageContext.WriteAheadStoreRepository.GetManyAsync(
                        (WriteAheadStoreModel e) =>
                            e.PayloadType == payloadType
                            && keySet.Contains(e.DeduplicationKey)).ConfigureAwait(false);

                    // Keys with no stored row are simply absent from the fetched rows, so they
                    // cause no error; a count of zero or more is success.
                    int result = await storageContext.WriteAheadStoreRepository
                        .DeleteManyAsync(entriesToDelete.ToList()).ConfigureAwait(false);

                    return result >= 0;
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "[WriteAheadStore] Failed to delete entries by deduplication keys for PayloadType={PayloadType}", payloadType);
                return false;
            }
            finally
            {
                if (lockAcquired)
                {
                    LockObject.Release();
                }
            }
        }
    }
}
