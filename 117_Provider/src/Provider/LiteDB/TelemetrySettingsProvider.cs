/*
 * Stores and reads telemetry settings keyed by string. Each call opens its own short-lived storage
 * context from the shared database context and disposes it on return. The single-item save looks a
 * setting up by key, then either copies the new value onto the stored record or inserts the given
 * model, stamping the UTC update time in both cases. The list overload hands everything to a bulk
 * upsert, and reads return the first match for a key.
 */
namespace Provider.LiteDB
{
    using Core.Model;
    using Core.Provider;
    using Storage.Common;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    /// <summary>
    /// Telemetry Setting Provider for LiteDb.
    /// </summary>
    /// <seealso cref="Core.Provider.ITelemetrySettingsProvider" />
    public class TelemetrySettingsProvider : ITelemetrySettingsProvider
    {
        private readonly IDbContext dbContext;

        /// <summary>
        /// Initializes a new instance of the <see cref="TelemetrySettingsProvider"/> class.
        /// </summary>
        /// <param name="dbContext">The database context.</param>
        public TelemetrySettingsProvider(IDbContext dbContext)
        {
            this.dbContext = dbContext;
        }

        /// <inheritdoc/>
        public async Task<bool> SaveSettingAsync(TelemetrySettingModel telemetrySetting)
        {
            Enforce.NotNull(telemetrySetting, nameof(telemetrySetting));
            Enforce.NotNull(telemetrySetting.Key, nameof(telemetrySetting.Key));
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                // SingleOrDefault throws if more than one stored setting shares the key, so keys
                // are expected to be unique; zero matches gives null and leads to the insert
                // branch.
                var oldItem = (await storageContext.TelemetryRepository
                    .GetManyAsync(s => s.Key == telemetrySetting.Key))
                                .SingleOrDefault();
                if (oldItem != null)
                {
                    // Only Value and UpdatedDate are copied onto the stored record; any other
                    // field on the passed model is not written on this path.
                    oldItem.Value = telemetrySetting.Value;
                    oldItem.UpdatedDate = DateTime.UtcNow;
                    return await storageContext.TelemetryRepository.UpdateAsync(oldItem);
                }
                else
                {
                    // The caller's own model object is stamped and inserted, so its UpdatedDate
                    // changes as a side effect of the save.
                    oldItem = telemetrySetting;
                    oldItem.UpdatedDate = DateTime.UtcNow;
                    return await storageContext.TelemetryRepository.InsertAsync(oldItem);
                }
            }
        }

        /// <inheritdoc/>
        public async Task<bool> SaveSettingAsync(IList<TelemetrySettingModel> models)
        {
            using (var disposableContext = this.dbContext.GetAsyncStorageContext())
            {
                // Models go to the bulk upsert as given, with no UpdatedDate stamping; the result
                // is true whenever the returned count is zero or more.
                return await disposableContext.TelemetryRepository.UpsertManyAsync(models) >= 0;
            }
        }

        /// <inheritdoc/>
        public async Task<TelemetrySettingModel> GetSettingAsync(string key)
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                var list = await storageContext.TelemetryRepository.GetManyAsync(s => s.Key == key);
                return list.FirstOrDefault();
            }
        }
    }
}
