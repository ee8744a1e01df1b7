namespace EvviNo.Hub.Storage.LiteDB.Migration.DataMigration
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Core.Model;
    using Microsoft.Extensions.Logging;
    using Provider.LiteDB;
    using global::LiteDB;
    using EvviNo.Hub.Storage.LiteDB.Migration;

    /// <summary>
    /// A migration handler to migrate user map table.
    /// </summary>
    public class MigrateUserMapModel : MigrateData<UserMapModel>
    {
        private readonly ILogger<MigrateUserMapModel> logger;

        /// <summary>
        /// Constructor to instantiate a MigrateUserMapModel
        /// </summary>
        /// <param name="dbContext">dbcontext object.</param>
        /// <param name="logger">logger object.</param>
        public MigrateUserMapModel(IDbContext dbContext, ILogger<MigrateUserMapModel> logger)
            : base(dbContext)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Method to identify if migration has to be performed for user map table.
        /// DB file should already exists at the required DB location path.
        /// If DB file doesnot exists it will be considered as first run will not migrate.
        /// </summary>
        /// <returns>Task boolean</returns>
        public override bool IsMigrationRequired()
        {
            try
            {
                var items = this.Get().FindAll();
                return items.Any() && int.TryParse(items.First().RawValue["_id"].AsString, out var _);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, $"Failed to determine if migration is required for User map table");
                return false;
            }
        }

        /// <summary>
        /// Method to migrate records with old key to new key
        /// First migration should be done for user table which has foreign key references
        /// Second migration should be done for user_map
        /// </summary>
        /// <returns>Task boolean</returns>
        public override async Task<bool> MigrateAsync()
        {
            try
            {
                this.logger.LogInformation($"Attempting Migration...");
                BsonMapper.Global.Entity<UserMapModel>().Id(oid => oid.UserId, autoId: true);
                if (this.RenameTable())
                {
                    var dataSet = this.GetDataSet<UserMapModel>().FindAll();
                    var recordsToMigrate = new List<UserMapModel>();

                    foreach (var record in dataSet.Where(c => Guid.TryParse(c.UserUuid, out _)))
                    {
                        recordsToMigrate.Add(new UserMapModel { UserSid = record.UserSid, UserUuid = record.UserUuid, Status = record.Status });
                    }

                    BsonMapper.Global.Entity<UserMapModel>().Id(oid => oid.UserUuid, autoId: true);
                    this.logger.LogInformation("Inserting data {noOfRecords}", recordsToMigrate.Count);
                    var count = await this.InsertAllAsync(recordsToMigrate).ConfigureAwait(false);
                    this.logger.LogInformation("Data inserted {noOfRecords}", count);
                    this.logger.LogInformation("Dropping table {success}", this.DropTable());
                    return true;
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, $"Failed to migrate user map table");
                this.logger.LogInformation("Reverting table {success}", this.RevertTable());
            }
            finally
            {
                BsonMapper.Global.Entity<UserMapModel>().Id(oid => oid.UserUuid, autoId: true);
            }

            return false;
        }
    }
}
