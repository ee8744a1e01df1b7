using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Core.Provider;
using Provider.SqlLite;

namespace EvviNo.Hub.Storage.LiteDB.Upgrade
{
    /// <summary>
    /// Handles Database version upgrade provider.
    /// </summary>
    public class DatabaseVersionUpgradeProvider : IStorageUpgradeProvider
    {
        private readonly DatabaseVersionProvider sqlLiteDatabaseVersionProvider;
        private readonly IDatabaseVersionProvider databaseVersionProvider;
        private readonly ILogger<DatabaseVersionUpgradeProvider> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseVersionUpgradeProvider"/> class.
        /// </summary>
        /// <param name="sqlLiteDatabaseVersionProvider">The SQL lite database version provider.</param>
        /// <param name="databaseVersionProvider">The database version provider.</param>
        /// <param name="logger">The logger.</param>
        public DatabaseVersionUpgradeProvider(DatabaseVersionProvider sqlLiteDatabaseVersionProvider, IDatabaseVersionProvider databaseVersionProvider, ILogger<DatabaseVersionUpgradeProvider> logger)
        {
            this.sqlLiteDatabaseVersionProvider = sqlLiteDatabaseVersionProvider;
            this.databaseVersionProvider = databaseVersionProvider;
            this.logger = logger;
        }

        /// <summary>
        /// Upgrades the asynchronous.
        /// </summary>
        /// <returns>
        /// Returns a <c>Task</c>.
        /// </returns>
        public async Task UpgradeAsync()
        {
            var databaseVersionModel = sqlLiteDatabaseVersionProvider.GetDatabaseVersion();
            if (databaseVersionModel != null)
            {
                logger.LogDebug("Data migrated for DatabaseVersion : {count}", databaseVersionModel.DatabaseVersion);
                await databaseVersionProvider.SaveDatabaseVersionAsync(databaseVersionModel);
            }
            else
            {
                logger.LogDebug("No entries found for DatabaseVersion");
            }
        }
    }
}
