/*
 * Persists device events in the LiteDB-backed store and reads or deletes them, with every
 * operation serialized by one static semaphore. Each method takes that semaphore, opens the
 * storage context supplied by the injected IDbContext, calls the DeviceEventStoreRepository, and
 * in finally releases the semaphore only if this call acquired it. Once the lock is requested,
 * failures are logged and become a false or empty result instead of an exception. Read results
 * come back oldest first by CreatedAt.
 */
using Microsoft.Extensions.Logging;
using Provider.LiteDB;
using Storage.Contexts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities.DeviceEventPublisher;
using VELVEREN.Win32.Utilities.DeviceEventPublisherContract;

namespace EvviNo.Hub.Storage.LiteDB.Providers.Providers.DeviceEvent
{
        public class DeviceEventStoreProvider : IDeviceEventStoreProvider
    {
        private readonly IDbContext dbContext;
        private readonly ILogger<DeviceEventStoreProvider> logger;
        /// <summary>
        /// Because this is static, the single permit is shared by every instance of the class in
        /// the process, so saves, reads and deletes never overlap, even across separately
        /// constructed providers.
        /// </summary>
        public static SemaphoreSlim LockObject { get; } = new SemaphoreSlim(1, 1);
        public DeviceEventStoreProvider(IDbContext dbContext, ILogger<DeviceEventStoreProvider> logger)
        {
            this.dbContext = dbContext;
            this.logger = logger;
        }

        public async Task<bool> SaveEventsAsync(IEnumerable<DeviceEventStoreEntity> deviceEvents)
        {
            // This check runs before the try. An empty batch returns true without taking the lock,
            // and a null argument throws to the caller instead of yielding false.
            if (!deviceEvents.Any()) return true;
            // This flag records whether WaitAsync completed, so finally releases only a permit
            // this call actually holds. Releasing an unheld permit on a semaphore whose maximum is
            // 1 throws SemaphoreFullException.
            bool lockAcquired = false;
            try
            {
                logger.LogDebug("Attempting to acquire lock in SaveEventsAsync.");
                await LockObject.WaitAsync().ConfigureAwait(false);
                lockAcquired = true;
                logger.LogDebug("Lock acquired in SaveEventsAsync.");

                using (var storageContext = dbContext.GetAsyncStorageContext())
                {
                    var result = await storageContext.DeviceEventStoreRepository!.InsertManyAsync(deviceEvents).ConfigureAwait(false);
                    // Any non-negative count is success, including zero. Inserting 3 events that
                    // returns 3 gives true, while repository errors land in the catch and give
                    // false.
                    return result >= 0;
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to save device events: {@DeviceEvents}", deviceEvents);
                return false;
            }
            finally
            {
                if (lockAcquired)
                {
                    LockObject.Release();
                    logger.LogDebug("Lock released in SaveEventsAsync.");
                }
            }
        }

        public async Task<IEnumerable<DeviceEventStoreEntity>> GetEventsByTypeAsync(string eventType)
        {
            // A null or empty type returns an empty sequence without taking the lock or querying.
            if (string.IsNullOrEmpty(eventType))
                return Enumerable.Empty<DeviceEventStoreEntity>();

            bool lockAcquired = false;
            try
            {
                logger.LogDebug("Attempting to acquire lock in GetEventsByTypeAsync.");
                await LockObject.WaitAsync().ConfigureAwait(false);
                lockAcquired = true;
                logger.LogDebug("Lock acquired in GetEventsByTypeAsync.");

                using (var storageContext = dbContext.GetAsyncStorageContext())
                {
                    var events = await storageContext.DeviceEventStoreRepository!.GetManyAsync(e => e.EventType == eventType).ConfigureAwait(false);
                    // ToList materializes the sorted results while the lock is held and the
                    // context is open, so the caller never enumerates a deferred query after both
                    // are released.
                    return events.OrderBy(e => e.CreatedAt).ToList();
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to get events by type {EventType}", eventType);
                // The caller cannot tell this empty result apart from a type that has no stored
                // events.
                return Enumerable.Empty<DeviceEventStoreEntity>();
            }
            finally
            {
                if (lockAcquired)
                {
                    LockObject.Release();
                    logger.LogDebug("Lock released in GetEventsByTypeAsync.");
                }
            }
        }

        public async Task<IEnumerable<DeviceEventStoreEntity>> GetAllEventsAsync()
        {
            bool lockAcquired = false;
            try
            {
                logger.LogDebug("Attempting to acquire lock in GetAllEventsAsync.");
                await LockObject.WaitAsync().ConfigureAwait(false);
                lockAcquired = true;
                logger.LogDebug("Lock acquired in GetAllEventsAsync.");

                using (var storageContext = dbContext.GetAsyncStorageContext())
                {
                    var events = await storageContext.DeviceEventStoreRepository!.GetAllAsync().ConfigureAwait(false);
                    return events.OrderBy(e => e.CreatedAt).ToList();
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to get all device events.");
                return Enumerable.Empty<DeviceEventStoreEntity>();
            }
            finally
            {
                if (lockAcquired)
                {
                    LockObject.Release();
                    logger.LogDebug("Lock released in GetAllEventsAsync.");
                }
            }
        }

        public async Task<bool> DeleteEventsAsync(IEnumerable<DeviceEventStoreEntity> deviceEvents)
        {
            // Unlike SaveEventsAsync, this method accepts a null argument and treats it like an
            // empty one.
            if (deviceEvents?.Any() != true)
                return true; // Nothing to delete, consider it a success.

            bool lockAcquired = false;
            try
            {
                logger.LogDebug("Attempting to acquire lock in DeleteEventsAsync.");
                await LockObject.WaitAsync().ConfigureAwait(false);
                lockAcquired = true;
                logger.LogDebug("Lock acquired in DeleteEventsAsync.");

                using (var storageContext = dbContext.GetAsyncStorageContext())
                {
                    // The projection is lazy, so the caller's sequence is read again when the
                    // predicate below evaluates Contains.
                    var eventIdsToDelete = deviceEvents.Select(e => e.Id);
                    // The method deletes the stored records whose Id matches, not the objects
                    // passed in, so Ids missing from the store are skipped. For example, passing 3
                    // events of which 2 are stored deletes 2 and still returns true.
                    var eventsToDelete = (await storageContext.DeviceEventStoreRepository!.GetManyAsync(
                        e => eventIdsToDelete.Contains(e.Id)).ConfigureAwait(false)).ToList();
                    var result = await storageContext.DeviceEventStoreRepository!.DeleteManyAsync(eventsToDelete).ConfigureAwait(false);
                    return result >= 0;
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to delete device events: {@DeviceEvents}", deviceEvents);
                return false;
            }
            finally
            {
                if (lockAcquired)
                {
                    LockObject.Release();
                    logger.LogDebug("Lock released in DeleteEventsAsync.");
                }
            }
        }
    }
}
