/*
 * Runs every registered IMigrateData in turn, gives each up to three attempts, and reports true
 * only when all of them either skipped or succeeded. A failing model does not stop the later ones;
 * it only turns the overall result false.
 */
namespace EvviNo.Hub.Storage.LiteDB.Migration.DataMigration
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using Microsoft.Extensions.Logging;

    using EvviNo.Hub.Win32Agent.Common.Util;

    /// <inheritdoc />
    public class MigrateDataHandler : IMigrateDataHandler
    {
        private readonly ILogger<MigrateDataHandler> logger;

        private readonly IEnumerable<IMigrateData> migrateDataModels;

        /// <summary>
        /// Initializes a new instance of the <see cref="MigrateDataHandler" /> class
        /// </summary>
        /// <param name="migrateDataModels">Migrate Data Model</param>
        /// <param name="logger">Logger</param>
        public MigrateDataHandler(IEnumerable<IMigrateData> migrateDataModels, ILogger<MigrateDataHandler> logger)
        {
            Enforce.NotNull(migrateDataModels, nameof(migrateDataModels));
            Enforce.NotNull(logger, nameof(logger));

            this.migrateDataModels = migrateDataModels;
            this.logger = logger;

            // Global LiteDB mapping setup runs once here, before any model maps documents.
            BsonMapping.SetGlobalMapperProperties();
        }

        /// <inheritdoc />
        public async Task<bool> MigrateAsync()
        {
            var result = true;
            foreach (var migrateDataModel in this.migrateDataModels)
            {
                if (!await this.MigrateAsync(migrateDataModel).ConfigureAwait(false))
                {
                    result = false;
                }
            }

            return result;
        }

        private async Task<bool> MigrateAsync(IMigrateData migrateData)
        {
            // A model that needs no migration counts as a success and is never attempted.
            if (!migrateData.IsMigrationRequired())
            {
                this.logger.LogInformation("Skipped migration for {handler}", migrateData.GetType().Name);
                return true;
            }

            // Attempts run from 1 to 3. A false result leads to a 500 ms pause and another try, so
            // a model that always fails costs three attempts and about 1.5 seconds before the
            // error is logged.
            for (var retryCount = 1; retryCount <= 3; retryCount++)
            {
                this.logger.LogInformation(
                    "Migration Attempt number for {handler} {count}",
                    migrateData.GetType().Name,
                    retryCount);

                if (await migrateData.MigrateAsync().ConfigureAwait(false))
                {
                    this.logger.LogInformation("Data Migration Successful.");
                    return true;
                }

                await Task.Delay(500).ConfigureAwait(false);
            }

            this.logger.LogError(
                "Failed to migrate {handler} with 3 attempts",
                migrateData.GetType().Name);

            return false;
        }
    }
}
