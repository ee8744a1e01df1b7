namespace EvviNo.Hub.Storage.LiteDB.Migration.DataMigration
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Core.Model;
    using global::LiteDB;
    using Microsoft.Extensions.Logging;
    using Provider.LiteDB;

    /// <summary>
    /// A migration handler that migrates the WorkflowTriggerModel data.
    /// </summary>
    public class MigrateWorkflowTriggerModel : MigrateData<WorkflowTriggerModel>
    {
        private readonly ILogger<MigrateWorkflowTriggerModel> logger;

        /// <summary>
        /// Constructor to instantiate a MigrateWorkflowTriggerModel
        /// </summary>
        /// <param name="dbContext">dbcontext object.</param>
        /// <param name="logger">logger object.</param>
        public MigrateWorkflowTriggerModel(IDbContext dbContext, ILogger<MigrateWorkflowTriggerModel> logger)
            : base(dbContext)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Method to identify if migration has to be performed for workflow trigger table.
        /// If the trigger table foes nt have the IsPaused key then the migration needs to be performed.
        /// </summary>
        /// <returns>Task boolean</returns>
        public override bool IsMigrationRequired()
        {
            try
            {
                var triggerCollection = this.Get();
                var hasData = triggerCollection.Count() > 0;
                var isPausedMissing = hasData && !triggerCollection.FindAll().First().ContainsKey("IsPaused");
                return isPausedMissing;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, $"WorkflowTriggerModel");
            }

            return true;
        }

        /// <summary>
        /// Method to migrate records with old keys to new key
        /// </summary>
        /// <returns>Task boolean</returns>
        public override async Task<bool> MigrateAsync()
        {
            try
            {
                this.logger.LogInformation($"Attempting Migration...");
                if (this.RenameTable())
                {
                    var dataSet = this.GetDataSet<WorkflowTriggerModel>().FindAll();
                    var recordsToMigrate = new List<WorkflowTriggerModel>();

                    // Migration triggers to have IsPaused column, all existing workflows are unpaused, so set IsPaused to false
                    foreach (var record in dataSet)
                    {
                        recordsToMigrate.Add(new WorkflowTriggerModel { WorkflowTriggerId = record.WorkflowTriggerId, ConfigBundleId = record.ConfigBundleId, TriggerType = record.TriggerType, EventTriggerValue = record.EventTriggerValue, SchedulerTriggerValue = record.SchedulerTriggerValue, DeviceStateEvents = record.DeviceStateEvents, IsPaused = false });
                    }

                    var count = await this.InsertAllAsync(recordsToMigrate).ConfigureAwait(false);
                    this.logger.LogInformation("Inserting data {NoOfRecordsInserting} and Data inserted {NoOfRecordsInserted}", recordsToMigrate.Count, count);
                    this.logger.LogInformation("Dropping table {Success}", this.DropTable());
                    return true;
                }
                else
                {
                    this.logger.LogWarning($"Failed to rename table");
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, $"WorkflowTriggerModel");
                this.logger.LogInformation("Reverting table {Success}", this.RevertTable());
            }

            return false;
        }
    }
}
