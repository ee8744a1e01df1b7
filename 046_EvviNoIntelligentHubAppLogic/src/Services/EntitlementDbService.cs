/*
 * Stores entitlement records through one database context that is created in the constructor and
 * kept for the service's lifetime. Every repository call runs while holding a one-slot
 * SemaphoreSlim, so async and blocking callers of this instance take turns on that context. Each
 * method logs a failure under its own name and rethrows. Write methods report success by comparing
 * the count the repository returns with the number expected. Dispose releases the context and the
 * semaphore once.
 */
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.Storage.Contract;
using EvviNo.IntelligentHub.Storage.Contract.Models;

namespace EvviNo.IntelligentHub.App.Logic.Services
{
    /// <summary>
    /// Disposable because it owns both the database context and the semaphore.
    /// </summary>
    public class EntitlementDbService : IEntitlementDbService, IDisposable
    {
        /// <summary>
        /// Represents the database interfaces.
        /// </summary>
        private readonly IIntelligentHubDbContext db;

        /// <summary>
        /// Represents the logger of <see cref="EntitlementDbService"/> class.
        /// </summary>
        private readonly ILogger<EntitlementDbService> logger;

        /// <summary>
        /// Lock to manage the parallel requests
        /// </summary>
        private readonly SemaphoreSlim slimLock = new SemaphoreSlim(1, 1);

        /// <summary>
        /// To detect redundant calls 
        /// </summary>
        private bool disposedValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="EntitlementDbService"/> class.
        /// </summary>
        /// <param name="logger">The injected singleton ILogger instance instance</param>
        /// <param name="dbContextFactory">The injected singleton IDbContextFactory instance</param>
        public EntitlementDbService(ILogger<EntitlementDbService> logger, IIntelligentHubDbContextFactory dbContextFactory)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(dbContextFactory, nameof(dbContextFactory));

            this.logger = logger;
            // The context is created once here and disposed only by Dispose, so all calls on this
            // instance share it, with the lock serializing access.
            this.db = dbContextFactory.CreateDbContext();
        }

        /// <inheritdoc/>
        public async Task<bool> AddEntitlementAsync(Entitlement entitlement)
        {
            // The lock is acquired before the try, so the finally releases it only after a
            // successful acquire.
            await slimLock.WaitAsync();

            try
            {
                // True only when the repository reports exactly one inserted row.
                return (await db.EntitlementsRepository.InsertAsync(entitlement).ConfigureAwait(false) == 1);
            }
            catch (Exception ex)
            {
                // The method name is the log message; the rethrow keeps the original exception and
                // stack for the caller.
                logger.LogError(ex, nameof(AddEntitlementAsync));
                throw;
            }
            finally
            {
                slimLock.Release();
            }
        }

        /// <inheritdoc/>
        public async Task<bool> AddEntitlementsAsync(IEnumerable<Entitlement> entitlements)
        {
            // Uses the same lock as every other method, so this insert cannot overlap a delete or
            // a replace-all on this instance.
            await slimLock.WaitAsync();

            try
            {
                // Compares the inserted count with the input size. For example, 3 entitlements
                // with 3 reported gives true, and 2 reported gives false.
                return (await db.EntitlementsRepository.InsertAllAsync(entitlements).ConfigureAwait(false) == entitlements.Count());
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(AddEntitlementsAsync));
                throw;
            }
            finally
            {
                slimLock.Release();
            }
        }

        /// <inheritdoc/>
        public void DeleteAllEntitlements()
        {
            // Blocking Wait for synchronous callers; it shares the same lock as the async methods.
            slimLock.Wait();

            try
            {
                // Blocks on the async delete and discards the deleted count, so this method
                // reports no result.
                _ = db.EntitlementsRepository.DeleteAll().GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(DeleteAllEntitlements));
                throw;
            }
            finally
            {
                slimLock.Release();
            }
        }

        /// <inheritdoc/>
        public async Task<bool> DeleteEntitlementAsync(Entitlement entitlement)
        {
            await slimLock.WaitAsync();

            try
            {
                // True only when exactly one row is reported as deleted.
                return (await db.EntitlementsRepository.DeleteAsync(entitlement).ConfigureAwait(false) == 1);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(DeleteEntitlementAsync));
                throw;
            }
            finally
            {
                slimLock.Release();
            }
        }

        /// <inheritdoc/>
        public async Task<bool> DeleteEntitlementsAsync(IEnumerable<Entitlement> entitlements)
        {
            await slimLock.WaitAsync();

            try
            {
                // Collection overload of DeleteAsync; success means the deleted count equals the
                // input size.
                return (await db.EntitlementsRepository.DeleteAsync(entitlements).ConfigureAwait(false) == entitlements.Count());
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(DeleteEntitlementsAsync));
                throw;
            }
            finally
            {
                slimLock.Release();
            }
        }

        /// <summary>
        /// Dispose method to Dispose all the services.
        /// </summary>
        public void Dispose()
        {
            // Dispose logic
            Dispose(true);

            // Garbage collector call
            GC.SuppressFinalize(this);
        }

        /// <inheritdoc/>
        public List<Entitlement> GetAllEntitlements()
        {
            // Synchronous read under the blocking Wait.
            slimLock.Wait();

            try
            {
                // ToList runs the query inside the lock, so the whole result is read before
                // another caller can touch the context.
                return db.EntitlementsRepository.Get().ToList();
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(GetAllEntitlements));
                throw;
            }
            finally
            {
                slimLock.Release();
            }
        }

        /// <inheritdoc/>
        public async Task<bool> SaveEntitlementsAsync(IEnumerable<Entitlement> entitlements)
        {
            // Replace-all: the delete and the insert run under a single lock hold, so no other
            // call on this instance can run between them.
            await slimLock.WaitAsync();

            try
            {
                // The table is cleared before the null check, so passing null empties it and then
                // returns false.
                _ = await db.EntitlementsRepository.DeleteAll().ConfigureAwait(false);

                // A null collection skips the insert and falls through to return false.
                if (entitlements != null)
                {
                    // Null elements are skipped before the insert, but the count is compared with
                    // the full input. For example, [a, null, b] inserts 2, compares 2 with 3 and
                    // returns false.
                    return (await db.EntitlementsRepository.InsertAllAsync(entitlements.Where(e => e != null)).ConfigureAwait(false) == entitlements.Count());
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(SaveEntitlementsAsync));
                throw;
            }
            finally
            {
                slimLock.Release();
            }

            // Reached only when entitlements was null; exceptions leave through the rethrow
            // instead.
            return false;
        }

        /// <inheritdoc/>
        public async Task<bool> UpdateEntitlementAsync(Entitlement entitlement)
        {
            // Single-record update under the same lock as every other write.
            await slimLock.WaitAsync();

            try
            {
                // UpdateAsync upserts: one document is written, new or replaced, so this is true
                // when the write succeeds.
                return (await db.EntitlementsRepository.UpdateAsync(entitlement).ConfigureAwait(false) == 1);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(UpdateEntitlementAsync));
                throw;
            }
            finally
            {
                slimLock.Release();
            }
        }

        /// <inheritdoc/>
        public async Task<bool> UpdateEntitlementsAsync(IEnumerable<Entitlement> entitlements)
        {
            await slimLock.WaitAsync();

            try
            {
                // True when the repository reports as many updated rows as there are input items.
                return (await db.EntitlementsRepository.UpdateAllAsync(entitlements).ConfigureAwait(false) == entitlements.Count());
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(UpdateEntitlementsAsync));
                throw;
            }
            finally
            {
                slimLock.Release();
            }
        }

        /// <summary>
        /// Dispose method to Dispose all the services.
        /// </summary>
        /// <param name="disposing">Bool value to identify whether the call is redundant or not.</param>
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls do nothing after the first.
            if (!disposedValue)
            {
                // The context and the semaphore are released only on the disposing path, which
                // Dispose() takes by passing true.
                if (disposing)
                {
                    // The context is released before the lock; after this, any later call fails
                    // when it waits on the disposed semaphore.
                    db?.Dispose();
                    slimLock?.Dispose();
                }

                // Set even when disposing is false, so a later Dispose(true) will not release the
                // resources.
                disposedValue = true;
            }
        }
    }
}
