using System;
using System.Threading;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using EvviNo.Hub.Sdk.Storage;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Storage.Contract;
using EvviNo.IntelligentHub.Storage.Contract.Models;

namespace EvviNo.IntelligentHub.Modules.Infra.Logic.Storage
{
    /// <summary>
    /// isolated storage that leverage db
    /// </summary>
    public class DbIsolatedStorage : IIsolatedStorage, IDisposable
    {
        /// <summary>
        /// One database context is created per instance and disposed with it, so all reads and
        /// writes share it.
        /// </summary>
        private readonly IIntelligentHubDbContext db;
        private bool disposedValue;

        /// <summary>
        /// Ensure that only one thread be able to access the isolated storage at once
        /// </summary>
        private readonly SemaphoreSlim slimLock = new(initialCount: 1, maxCount: 1);

        public DbIsolatedStorage(ILogger<DbIsolatedStorage> logger, IIntelligentHubDbContextFactory dbContextFactory)
        {
            // validate
            Validator.ValidateObject(logger, nameof(logger));
            this.logger = logger;

            Validator.ValidateObject(dbContextFactory, nameof(dbContextFactory));
            db = dbContextFactory.CreateDbContext();
        }

        /// <summary>
        /// Gets logger
        /// </summary>
        private ILogger<DbIsolatedStorage> logger { get; }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Gets the data stored under key
        /// </summary>
        /// <param name="key">data key</param>
        /// <returns>string value or null if not found</returns>
        public string Get(string key)
        {
            // validate key
            try
            {
                // validate
                Validator.ValidateString(key, nameof(key));

                // The lock is taken after validation so an invalid key throws without ever holding
                // the semaphore.
                slimLock.Wait();

                try
                {
                    // A missing record yields null rather than an empty string.
                    string result = this.db.SettingsRepository.Get(key)?.Value ?? null;

                    return result;
                }
                finally
                {
                    slimLock.Release();
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, $"{nameof(Get)}");
                throw;
            }
        }

        /// <summary>
        /// Gets object
        /// </summary>
        /// <typeparam name="T">return type</typeparam>
        /// <param name="key">storage key</param>
        /// <returns>Object or null, if not found</returns>
        public T Get<T>(string key)
        {
            try
            {
                // validate
                Validator.ValidateString(key, nameof(key));
                slimLock.Wait();

                try
                {
                    // A missing record is passed on as an empty string, which yields
                    // the default of T, e.g. 0 for int or null for a class.
                    string serializedData = this.db.SettingsRepository.Get(key)?.Value ?? string.Empty;

                    if (serializedData.Length == 0)
                    {
                        return default(T);
                    }

                    return JsonConvert.DeserializeObject<T>(serializedData);
                }
                finally
                {
                    slimLock.Release();
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, $"{nameof(Get)}");
                throw;
            }
        }

        /// <summary>
        /// Removes data from storage
        /// </summary>
        /// <param name="key">key to remove from storage</param>
        /// <returns>Returns true if sucessfully deleted, Will return True also, if key deos not exists</returns>
        public bool Remove(string key)
        {
            try
            {
                // validate
                Validator.ValidateString(key, nameof(key));
                // Remove takes the lock itself, so it must not be called while this instance
                // already holds the lock, since the semaphore is not reentrant.
                slimLock.Wait();

                try
                {
                    // Item not existing, ignored.
                    var record = this.db.SettingsRepository.Get(key);

                    if (record != null)
                    {
                        // Blocking on the async delete keeps the lock held until the row is gone;
                        // success means exactly one row was affected.
                        return this.db.SettingsRepository.DeleteAsync(record).Result == 1;
                    }

                    // A key that was never stored counts as removed.
                    return true;
                }
                finally
                {
                    slimLock.Release();
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, $"{nameof(Remove)}");
                throw;
            }
        }

        /// <summary>
        /// Stores serialized object
        /// </summary>
        /// <param name="key">key where value is stored</param>
        /// <param name="value">value to store</param>
        /// <returns>boolean to indicate if operation succeed</returns>
        public bool Set(string key, string value)
        {
            try
            {
                // validate key
                Validator.ValidateString(key, nameof(key));
                slimLock.Wait();

                try
                {
                    // The key was already validated above, so this branch can only run if
                    // validation lets whitespace through; it would then call Remove while holding
                    // the lock.
                    if (string.IsNullOrWhiteSpace(key))
                    {
                        return this.Remove(key);
                    }

                    Setting record = new Setting()
                    {
                        Key = key,
                        Value = value,
                    };

                    // The upsert is waited on synchronously under the lock; success requires
                    // exactly one affected row.
                    return this.db.SettingsRepository.UpsertAsync(record).Result == 1;
                }
                finally
                {
                    slimLock.Release();
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, $"{nameof(Set)}");
                throw;
            }
        }

        /// <summary>
        /// Stores serialized object
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key">key where value is stored</param>
        /// <param name="value">value to store, if null key will be removed from isolated storage</param>
        /// <returns>boolean to indicate if operation succeed</returns>
        public bool Set<T>(string key, T value)
        {
            try
            {
                // validate key
                Validator.ValidateString(key, nameof(key));

                // validate
                Validator.ValidateString(key, nameof(key));

                logger.LogInformation("DbIsolatedStorage.Set({key}).", key);

                // Storing null deletes the key, and this always reports success whatever Remove
                // returns.
                if (value == null)
                {
                    this.Remove(key);
                    return true;
                }

                // Serialization happens outside the lock; the string overload takes it for the
                // write.
                string json = JsonConvert.SerializeObject(value);
                return this.Set(key, json);
            }
            catch (Exception e)
            {
                logger.LogError(e, $"{nameof(Set)}");
                throw;
            }
        }

        /// <summary>
        /// Standard dispose pattern; the flag makes repeated calls a no-op.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    db?.Dispose();
                    slimLock?.Dispose();
                }

                disposedValue = true;
            }
        }
    }
}
