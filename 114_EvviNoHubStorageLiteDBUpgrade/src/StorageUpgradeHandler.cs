/*
 * Coordinates moving stored data out of the legacy SQLite database. It first brings the SQLite
 * schema up to date, then runs each injected upgrade provider in turn, and writes a marker version
 * to the version store only when all of them succeed. DataMigratedAsync reads that marker back so
 * callers can tell whether the data move has already finished.
 */
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.Hub.Storage.LiteDB.Upgrade.SqliteSchemaMigration;

namespace EvviNo.Hub.Storage.LiteDB.Upgrade
{
    public class StorageUpgradeHandler : IStorageUpgradeHandler
    {
        private readonly ISqliteSchemaMigration sqliteSchemaMigration;
        private readonly IEnumerable<IStorageUpgradeProvider> storageUpgradeProviders;
        private readonly IDatabaseVersionProvider databaseVersionProvider;
        private readonly ILogger logger;

        // Version saved once the data migration has completed. Existence of this version means that the migration was already run once
        private const string MigratedDBVersion = "211100";

        public StorageUpgradeHandler(ISqliteSchemaMigration sqliteSchemaMigration,
                                     IEnumerable<IStorageUpgradeProvider> storageUpgradeProviders,
                                     IDatabaseVersionProvider databaseVersionProvider,
                                     ILogger<StorageUpgradeHandler> logger)
        {
            this.sqliteSchemaMigration = sqliteSchemaMigration;
            this.storageUpgradeProviders = storageUpgradeProviders;
            this.databaseVersionProvider = databaseVersionProvider;
            this.logger = logger;
        }

        public async Task<bool> DataMigratedAsync()
        {
            try
            {
                var databaseVersion = await databaseVersionProvider.GetDatabaseVersionAsync();

                // The check compares strings, not numbers, so it follows numeric order only while
                // versions have the same digit count; for example, "211200" compares at or above
                // "211100" as expected.
                if (databaseVersion != null && !string.IsNullOrWhiteSpace(databaseVersion.DatabaseVersion)
                    && databaseVersion.DatabaseVersion.CompareTo(MigratedDBVersion) >= 0)
                {
                    return true;
                }

                logger?.LogWarning("Required database version not found in lite DB.");
            }
            catch(Exception e)
            {
                logger?.LogError(e, "Failed to get database version from new storage.");
            }

            return false;
        }

        public async Task<bool> HandleStorageUpgradeAsync()
        {
            // The schema step has to come before the providers, which read from the SQLite side; a
            // false return ends the upgrade here without touching the marker.
            if (!sqliteSchemaMigration.MigrateSQLiteSchema())
            {
                logger.LogError("Unable to migrate within legacy SQLite schema");

                return false;
            }

            var allSuccess = true;
            
            foreach (var provider in storageUpgradeProviders)
            {
                try
                {
                    // Providers run one after another in injection order; the first exception ends
                    // the loop, later providers are skipped, and nothing here undoes what earlier
                    // providers already wrote.
                    await provider.UpgradeAsync().ConfigureAwait(false);
                }
                catch(Exception e)
                {
                    logger.LogWarning(e, "Exception while upgrading {provider}", provider.GetType());

                    allSuccess = false;
                    break;
                }
            }

            if (allSuccess)
            {
                // The marker is written only after every provider has finished; with no providers
                // injected, the loop is skipped and the marker is still saved.
                await databaseVersionProvider.SaveDatabaseVersionAsync(new DatabaseVersionModel
                {
                    DatabaseVersion = MigratedDBVersion
                });
            }

            return allSuccess;
        }
    }
}
