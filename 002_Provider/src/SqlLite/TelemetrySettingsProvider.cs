/*
 * Stores key/value telemetry settings in the agent's local database through
 * awWindowsAgentProviderDbEntities. Each method holds Helper.AgentDatabaseSemaphore, which the
 * other providers in this namespace also use, for the life of a fresh context. The semaphore is
 * released in finally, so an exception cannot leave it held. SaveSetting upserts by Key,
 * GetSetting reads one row and GetSettings reads all rows, each converting between
 * TelemetrySettingModel and the entity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VELVEREN.Win32.Utilities.GenericHelper;
using Core.Model;
using Provider.Helpers;
using Helper = Provider.Helpers.Helper;

namespace Provider.SqlLite
{
    public class TelemetrySettingsProvider
    {
        /// <summary>
        /// Passed to every context the class creates; the provider keeps no other state.
        /// </summary>
        private readonly IHelper helper;

        public TelemetrySettingsProvider(IHelper helper)
        {
            this.helper = helper;
        }

        public bool SaveSetting(TelemetrySettingModel? telemetrySetting)
        {
            if(telemetrySetting == null)
            {
                throw new ArgumentNullException(nameof(telemetrySetting));
            }
            // Key is what the upsert looks rows up by, so a missing key is rejected before the
            // semaphore is taken.
            if(string.IsNullOrEmpty(telemetrySetting.Key))
            {
                throw new ArgumentException("telemetrySetting.Key Cannot be null or Empty", nameof(telemetrySetting));
            }
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    // On an existing row only Value and UpdatedDate change; the key stays as it
                    // is.
                    var existingEntity = context.TelemetrySettings.FirstOrDefault(s => s.Key == telemetrySetting.Key);
                    if (existingEntity != null)
                    {
                        existingEntity.Value = telemetrySetting.Value;
                        existingEntity.UpdatedDate = DateTime.UtcNow;
                    }
                    else
                    {
                        // Stamped on the model before conversion so the new row carries the UTC
                        // save time.
                        telemetrySetting.UpdatedDate = DateTime.UtcNow;
                        context.TelemetrySettings.Add(telemetrySetting.ToTelemetrySetting());
                    }

                    // True when at least one row was written, false when SaveChanges reports
                    // nothing changed.
                    return context.SaveChanges() > 0;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        public TelemetrySettingModel? GetSetting(string key)
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    var setting = context.TelemetrySettings.FirstOrDefault(s => s.Key == key);
                    // Null when no row has this key.
                    return setting?.ToTelemetrySettingModel();
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        public IList<TelemetrySettingModel> GetSettings()
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    // Filled inside the using block so every row is read before the context is
                    // disposed; an empty table yields an empty list.
                    var setting = new List<TelemetrySettingModel>();
                    foreach (var s in context.TelemetrySettings)
                    {
                        setting.Add(s.ToTelemetrySettingModel());
                    }
                    return setting;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }
    }
}
