/*
 * Clears the LookUpValueModel collection when its stored documents still carry a Name field. The
 * migration renames the live collection to its temp name and drops that copy without reinserting
 * anything, so afterwards no live collection remains until new data is written. An exception
 * restores the temp copy instead.
 */
namespace EvviNo.Hub.Storage.LiteDB.Migration.DataMigration
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;

    using global::LiteDB;

    using Microsoft.Extensions.Logging;

    using Provider.LiteDB;

    using Core.Model;

    using EvviNo.Hub.Win32Agent.Common.Util;

    /// <inheritdoc />>
    public class MigrateLookupValueModel : MigrateData<LookUpValueModel>
    {
        private readonly ILogger<MigrateLookupValueModel> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="MigrateLookupValueModel"/> class
        /// </summary>
        /// <param name="dbContext">Context of db</param>
        /// <param name="logger">Logger</param>
        public MigrateLookupValueModel(IDbContext dbContext, ILogger<MigrateLookupValueModel> logger)
            : base(dbContext)
        {
            Enforce.NotNull(logger, nameof(logger));
            this.logger = logger;
        }

        /// <inheritdoc />>
        public override bool IsMigrationRequired()
        {
            try
            {
                var collection = this.Get();
                // Only the first document is inspected, and an empty collection needs no
                // migration.
                return collection.Count() > 0 && collection.FindAll().First().ContainsKey(nameof(LookUpValueModel.Name));
            }
            catch (Exception e)
            {
                this.logger.LogError(e, nameof(MigrateLookupValueModel));
            }

            // Errors while checking are logged and treated as needing migration.
            return true;
        }        

        /// <inheritdoc />>
        public override Task<bool> MigrateAsync()
        {
            try
            {
                this.logger.LogInformation("Attempting Migration...");

                // When the rename fails, the drop is skipped and false is returned, so the handler
                // retries.
                if (this.RenameTable())
                {
                    this.logger.LogInformation("Renamed table");

                   this.logger.LogInformation("Not inserting any data into the main table thereby making sure its empty");

                    this.logger.LogInformation("Dropping table {success}", this.DropTable());

                    return Task.FromResult(true);
                }
            }
            catch (Exception e)
            {
                this.logger.LogError(e, nameof(MigrateLookupValueModel));
                // If the drop failed after the rename, the temp copy is put back under the live
                // name.
                this.logger.LogInformation("Reverting table {success}", this.RevertTable());
            }

            return Task.FromResult(false);
        }
    }
}
