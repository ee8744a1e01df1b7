/*
 * Stores settings keyed by Key, reading through the generic Get and writing through UpsertAsync.
 */
using LiteDB;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Storage.Contract.Models;
using EvviNo.IntelligentHub.Storage.Contract.Repositories;

namespace EvviNo.IntelligentHub.Storage.LiteDb.Repositories
{
    /// <inheritdoc cref="ISettingsRepository"/>
    public class SettingRepository : GenericRespository<Setting>, ISettingsRepository
    {
        /// <inheritdoc />
        public SettingRepository(LiteDatabase dataContext, SemaphoreSlim dbLock)
            : base(dataContext, dbLock)
        {
            BsonMapper.Global.Entity<Setting>()
                .Id(x => x.Key);
        }

        /// <inheritdoc/>
        public Setting Get(string key)
        {
            Validator.ValidateString(key, nameof(key));

            // Loads all settings through Get and filters them in memory; returns null when no
            // setting has the key.
            return this.Get().FirstOrDefault(t => t.Key == key);
        }

        /// <inheritdoc/>
        public bool Set(string key, string value)
        {
            // This read and the upsert below take the lock separately, so another caller can write
            // the same key between them.
            var setting = this.Get().FirstOrDefault(t => t.Key == key);

            if (setting == null)
            {
                setting = new Setting();
                setting.Key = key;
                setting.Value = value;
            }

            setting.Value = value;

            // Blocks on the async upsert, which reports one document for a new or a replaced key.
            var result = this.UpsertAsync(setting).Result;
            // UpsertAsync returns 1 whenever it completes, so this is true unless it throws.
            return result == 1;
        }
    }
}
