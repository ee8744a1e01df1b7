/*
 * Brings an existing SQLite database up to the newest schema version known here. It replays, in
 * ascending key order, each version's batch of upgrade statements whose key is above the stored
 * version. The stored version is read through the database version provider and rewritten after
 * each batch completes, so a run that stops partway picks up from the last finished batch next
 * time. Each statement goes through the query runner, which reports failure by returning false;
 * the first false stops all remaining statements and batches.
 */
using Microsoft.Extensions.Logging;
using Provider.SqlLite;
using System;
using System.Linq;
using Core.Model;
using DbVersionProvider = Provider.SqlLite.DatabaseVersionProvider;

namespace EvviNo.Hub.Storage.LiteDB.Upgrade.SqliteSchemaMigration
{
    /// <summary>
    /// Will upgrade schema to the SQLite DB to the latest schema
    /// </summary>
    public class SqliteSchemaMigration : ISqliteSchemaMigration
    {
        private readonly DbVersionProvider databaseVersionProvider;
        private readonly ISQLiteQueryRunner sqliteQueryRunner;
        private readonly ILogger<SqliteSchemaMigration> logger;

        /// <summary>
        /// Last supported DB version of SQLite
        /// </summary>
        private const int LastSqliteDbVersion = 210707;

        public SqliteSchemaMigration(DbVersionProvider databaseVersionProvider, ISQLiteQueryRunner sqliteQueryRunner, ILogger<SqliteSchemaMigration> logger)
        {
            this.databaseVersionProvider = databaseVersionProvider;
            this.sqliteQueryRunner = sqliteQueryRunner;
            this.logger = logger;
        }

        /// <summary>
        /// Migrate Schema of SQLite
        /// </summary>
        /// <returns>True if successful else false</returns>
        public bool MigrateSQLiteSchema()
        {
            try
            {
                int dbVersion = GetSQLiteDbVersion();
                // A stored version at or above the cutoff skips the upgrade table entirely; for
                // example, a stored 210707 returns true without running anything. An unreadable
                // version comes back as 0, so every batch with a positive key runs.
                if (dbVersion >= LastSqliteDbVersion)
                {
                    logger.LogInformation("SQLite Schema already uptodate");
                    return true;
                }

                // Filtering on keys strictly above the stored version means a batch already
                // recorded is never replayed, and the ordering makes older batches run before
                // newer ones whatever order the source enumerates in.
                var upgradeQueries = SqliteSchemaUtils.UpgradeQueries
                    .Where(x => x.Key > dbVersion)
                    .OrderBy(x => x.Key);

                // Starts true, so an empty batch list, or a batch with no statements, still counts
                // as success.
                var success = true;

                foreach (var upgradeQueryMap in upgradeQueries)
                {
                    logger.LogDebug("Running SQLite queries for version : {Key}", upgradeQueryMap.Key);

                    foreach (var query in upgradeQueryMap.Value)
                    {
                        logger.LogDebug("Running query : {query}", query);

                        success = sqliteQueryRunner.RunSqliteQuery(query);

                        if (!success)
                        {
                            break;
                        }
                    }

                    // The inner break only leaves the statement loop; this second check stops the
                    // outer loop before the failed batch's version is saved.
                    if (!success)
                    {
                        break;
                    }
                    
                    logger.LogDebug("Completed SQLite queries for version : {Key}, now updating version value in table", upgradeQueryMap.Key);

                    // Saving the version per batch rather than once at the end makes each
                    // completed batch a checkpoint; if this save throws, the catch below returns
                    // false.
                    databaseVersionProvider.SaveDatabaseVersion(new DatabaseVersionModel
                    {
                        DatabaseVersion = upgradeQueryMap.Key.ToString()
                    });
                }

                if (success)
                {
                    logger.LogInformation("Completed SQLite schema migration");
                }

                return success;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to migrate SQLite schema");
            }

            return false;
        }

        /// <summary>
        /// Get DB Version of existing SQLite
        /// </summary>
        /// <returns>DB Version</returns>
        private int GetSQLiteDbVersion()
        {
            try
            {
                var databaseVersion = databaseVersionProvider.GetDatabaseVersion();

                // A missing record, a blank value or non-numeric text all fall through to 0, and
                // provider exceptions are logged and also yield 0, so the caller treats the
                // database as unversioned.
                if (databaseVersion != null && !string.IsNullOrWhiteSpace(databaseVersion.DatabaseVersion)
                    && int.TryParse(databaseVersion.DatabaseVersion, out var dbVersion))
                {
                    logger.LogDebug("Database Version found for SQLite : {dbVersion}", dbVersion);
                    return dbVersion;
                }
                else
                {
                    logger.LogWarning("Database Version not found for SQLite");
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to get SQLite DB version.");
            }

            return 0;
        }
    }
}
