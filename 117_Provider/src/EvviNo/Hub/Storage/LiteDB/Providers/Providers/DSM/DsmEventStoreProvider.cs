/*
 * Stores DSM event records through repositories from storage contexts, and runs every read and
 * write under one process-wide semaphore. Each method returns early on empty input without
 * touching the semaphore. Otherwise it waits on the semaphore, opens a storage context that is
 * disposed before the semaphore is released, and calls the event repository. Deletes and updates
 * first read the stored rows whose Id is in the request and act only on those, so requested ids
 * with no stored row are skipped. A repository result of zero or more counts as success.
 */
namespace EvviNo.Hub.Storage.LiteDB.Providers.Providers.DSM
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using VELVEREN.Win32.Utilities.Extensions;

    using Core.Model.DSM;
    using Core.Provider.DSM;

    using Newtonsoft.Json;

    using Provider.LiteDB;

    using global::Storage.Contexts;
    using global::Storage.Repositories;

    public class DsmEventStoreProvider : IDsmEventStoreProvider
    {
        /// <summary>
        /// Source of storage contexts; each method opens its own context and disposes it when that
        /// call ends rather than keeping one open.
        /// </summary>
        private readonly IDbContext dbContext;

        /// <summary>
        /// Initializes a new instance of the <see cref="DsmEventStoreProvider"/> class.
        /// </summary>
        /// <param name="dbContext">LiteDBContext.</param>
        public DsmEventStoreProvider(IDbContext dbContext)
        {
            this.dbContext = dbContext;
        }

        /// <summary>
        /// Gets the concurrency lock for all DSM event store operations.
        /// </summary>
        public static SemaphoreSlim LockObject { get; } = new SemaphoreSlim(1, 1);

        /// <inheritdoc/>
        public async Task<bool> DeleteEventsAsync(IEnumerable<DsmEventStoreModel> dsmEvents)
        {
            // Null and empty input both count as nothing to delete and report success.
            if (dsmEvents?.Any() != true)
            {
                return true;
            }

            try
            {
                await LockObject.WaitAsync().ConfigureAwait(false);
                using var storageContext = this.dbContext.GetAsyncStorageContext();
                var eventIdsToDelete = dsmEvents.Select(e => e.Id);
                // Only the ids of the caller's objects are used, so the stored rows are re-read
                // and those fetched rows, not the caller's objects, are passed to the delete.
                var entriesToDelete = (await storageContext.DsmEventStoreRepository.GetManyAsync(
                    (DsmEventStoreModel e) =>
                        eventIdsToDelete.Contains(e.Id)).ConfigureAwait(false)).ToList();
                int result = await storageContext.DsmEventStoreRepository
                    .DeleteManyAsync(entriesToDelete).ConfigureAwait(false);

                return result >= 0;
            }
            finally
            {
                LockObject.Release();
            }
        }

        /// <inheritdoc/>
        public async Task<bool> UpdateOrDeleteEventsAsync(Dictionary<long, List<LanvaRen.UEM.SchemaRegistry.V1.Uem.EventLog>> eventDictionaryToUpdateOrDelete)
        {
            if (eventDictionaryToUpdateOrDelete?.Any() != true)
            {
                return true;
            }

            try
            {
                await LockObject.WaitAsync().ConfigureAwait(false);
                using var storageContext = this.dbContext.GetAsyncStorageContext();
                var eventStoreModelIds = eventDictionaryToUpdateOrDelete.Keys.ToList(); // Get the ids to search events in the database

                // Fetch all entries
                var eventsInDb = (await storageContext.DsmEventStoreRepository.GetManyAsync(
                    (DsmEventStoreModel e) =>
                        eventStoreModelIds.Contains(e.Id)).ConfigureAwait(false)).ToList();

                var eventsToDelete = new List<DsmEventStoreModel>();

                var eventsToUpdate = new List<DsmEventStoreModel>();
                foreach (var eventToUpdationOrDeletion in eventsInDb)
                {
                    // Every fetched row came from a key of the dictionary, so this lookup finds an
                    // entry. An empty list means nothing is left for that row, so the row is
                    // deleted. Otherwise EventData is replaced by the JSON of the list; for
                    // example, a row whose list holds two logs is rewritten with a two-element
                    // JSON array.
                    List<LanvaRen.UEM.SchemaRegistry.V1.Uem.EventLog> actionableEventList = eventDictionaryToUpdateOrDelete[eventToUpdationOrDeletion.Id];
                    if (actionableEventList.Count == 0)
                    {
                        eventsToDelete.Add(eventToUpdationOrDeletion);
                    }
                    else
                    {
                        // Update the event data with actionable components removed
                        eventToUpdationOrDeletion.EventData = JsonConvert.SerializeObject(actionableEventList);
                        eventsToUpdate.Add(eventToUpdationOrDeletion);
                    }
                }

                // Deletes run first, and updates run only when the delete reports a count of zero
                // or more, so a failed delete leaves the updates unapplied.
                bool result = await storageContext.DsmEventStoreRepository
                    .DeleteManyAsync(eventsToDelete).ConfigureAwait(false) >= 0;

                if (result)
                {
                    result = await storageContext.DsmEventStoreRepository.UpdateManyAsync(eventsToUpdate).ConfigureAwait(false) >= 0;
                }

                return result;
            }
            finally
            {
                LockObject.Release();
            }
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<DsmEventStoreModel>> GetAllEventsAsync(string eventType)
        {
            if (string.IsNullOrEmpty(eventType))
            {
                return Enumerable.Empty<DsmEventStoreModel>();
            }

            try
            {
                await LockObject.WaitAsync().ConfigureAwait(false);
                using var storageContext = this.dbContext.GetAsyncStorageContext();
                // ToList materializes the rows while the semaphore is held and before the storage
                // context is disposed, so callers get a finished list.
                return (await storageContext.DsmEventStoreRepository.GetManyAsync((DsmEventStoreModel e) => e.EventType == eventType).ConfigureAwait(false)).ToList();
            }
            finally
            {
                LockObject.Release();
            }
        }

        /// <inheritdoc/>
        public async Task<bool> SaveEventsAsync(IEnumerable<DsmEventStoreModel> dsmEvents)
        {
            if (!dsmEvents.Any())
            {
                return true;
            }

            try
            {
                await LockObject.WaitAsync().ConfigureAwait(false);
                using var storageContext = this.dbContext.GetAsyncStorageContext();
                // Each event gets CreatedOn set to the current UTC time just before the insert,
                // overwriting any value the caller set.
                dsmEvents.ForEach(x => x.CreatedOn = DateTime.UtcNow);
                int result = await storageContext.DsmEventStoreRepository
                                        .InsertManyAsync(dsmEvents).ConfigureAwait(false);
                return result >= 0;
            }
            finally
            {
                LockObject.Release();
            }
        }
    }
}
