namespace EvviNo.Hub.Storage.LiteDB.Migration.DataMigration
{
    using System;
    using System.Linq;
    using Microsoft.Extensions.Logging;
    using global::LiteDB;
    using EvviNo.Hub.Storage.LiteDB.Migration;
    using System.Threading.Tasks;
    using Core.Model;
    using Provider.LiteDB;

    /// <summary>
    /// A migration handler to migrate Sensor Latest Values data that doesn't have User Sids.
    /// </summary>
    public class MigrateSensorLatestValuesModel : MigrateData<SensorLatestValuesModel>
    {
        private readonly ILogger<MigrateSensorLatestValuesModel> logger;

        /// <summary>
        /// Constructor to instantiate a MigrateSensorLatestValuesModel
        /// </summary>
        /// <param name="dbContext">dbcontext object.</param>
        /// <param name="logger">logger object.</param>
        public MigrateSensorLatestValuesModel(IDbContext dbContext, ILogger<MigrateSensorLatestValuesModel> logger)
            : base(dbContext)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Method to identify if User Sids have to be added to the collection.
        /// DB file should already exists at the required DB location path.
        /// If DB file does not exists it will be considered as first run will not migrate.
        /// </summary>
        /// <returns>True when migration required</returns>
        public override bool IsMigrationRequired()
        {
            try
            {
                var sensorCollection = this.Get();
                var hasData = sensorCollection.Count() > 0;
                var isUserSidMissing = hasData && !sensorCollection.FindAll().First().ContainsKey("UserSid");
                var isUserSidNull = hasData && !isUserSidMissing && sensorCollection.FindAll().Any(doc => string.IsNullOrWhiteSpace(doc["UserSid"]));
                return isUserSidMissing || isUserSidNull;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, nameof(MigrateSensorLatestValuesModel));
            }

            return true;
        }

        /// <summary>
        /// Method to update Sensor LatestValues with user Sid
        /// </summary>
        /// <returns>Task boolean</returns>
        public override Task<bool> MigrateAsync()
        {
            try
            {
                this.logger.LogInformation("Attempting Migration for SensorLatestValuesModel table...");

                var enrolledUser = this.GetDataSetFromTable<UserMapModel>().FindAll().Single(x => x.Status == UserState.Enrolled);
                var allSensorData = this.Get().FindAll().ToList();
                foreach (var item in allSensorData)
                {
                    if (string.IsNullOrWhiteSpace(item["UserSid"]))
                    {
                        item["UserSid"] = enrolledUser.UserSid;
                    }
                    this.UpdateDocument(item);
                }

                this.logger.LogInformation("Migration for SensorLatestValuesModel table completed successfully");
                return Task.FromResult(true);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, nameof(MigrateSensorLatestValuesModel));
            }

            return Task.FromResult(false);
        }
    }
}
