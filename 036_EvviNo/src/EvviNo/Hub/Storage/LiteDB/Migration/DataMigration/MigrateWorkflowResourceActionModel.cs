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
    using EvviNo.Hub.Storage.LiteDB.Migration.DataMigration.Entities;
    using EvviNo.Hub.Win32Agent.Common.Util;
    using WorkflowResourceActionModel = Core.Model.WorkflowResourceActionModel;

    /// <summary>
    /// A migration handler that migrates the WorkflowResourceActionModel data.
    /// </summary>
    public class MigrateWorkflowResourceActionModel : MigrateData<WorkflowResourceActionModel>
    {
        private readonly ILogger<MigrateWorkflowResourceActionModel> logger;

        /// <summary>
        /// Constructor to instantiate a MigrateWorkflowResourceActionModel migration handler.
        /// </summary>
        /// <param name="dbContext">dbcontext object.</param>
        /// <param name="logger">logger object.</param>
        public MigrateWorkflowResourceActionModel(IDbContext dbContext, ILogger<MigrateWorkflowResourceActionModel> logger)
            : base(dbContext)
        {
            Enforce.NotNull(logger, nameof(logger));

            this.logger = logger;
        }

        /// <summary>
        /// Method to identify if migration has to be performed for workflow resource action table.
        /// If the action table has the WorkflowUuid key then the resource key needs to be migrated.
        /// </summary>
        /// <returns>Task boolean</returns>
        public override bool IsMigrationRequired()
        {
            try
            {
                var actionCollection = this.Get();
                var hasData = actionCollection.Count() > 0;
                var hasOldKeyOnly = hasData && actionCollection.FindAll().First().ContainsKey("WorkflowUuid") && !actionCollection.FindAll().First().ContainsKey("ResourceUuid");
                return hasOldKeyOnly;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, nameof(MigrateWorkflowResourceActionModel));
            }

            return true;
        }

        /// <summary>
        /// Method to migrate records with old key to new key
        /// </summary>
        /// <returns>Task boolean</returns>
        public override async Task<bool> MigrateAsync()
        {
            try
            {
                this.logger.LogInformation("Attempting Migration...");
                if (this.RenameTable())
                {
                    this.logger.LogInformation("Renamed table");

                    var existingCollection = this.GetDataSet<Entities.WorkflowResourceActionModel>().FindAll();
                    var recordsToMigrate = new List<WorkflowResourceActionModel>();
                    foreach (var model in existingCollection)
                    {
                        recordsToMigrate.Add(new WorkflowResourceActionModel() { ResourceUuid = model.Id, WorkflowUuid = model.WorkflowUuid, Action = model.Action });
                    }

                    this.logger.LogInformation("Inserting data {noOfRecords}", recordsToMigrate.Count);
                    var insertCount = await this.InsertAllAsync(recordsToMigrate).ConfigureAwait(false);
                    this.logger.LogInformation("Data inserted {noOfRecords}", insertCount);
                    this.logger.LogInformation("Dropping table {success}", this.DropTable());
                    return true;
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, nameof(MigrateWorkflowResourceActionModel));
                this.logger.LogInformation("Reverting table {success}", this.RevertTable());
            }

            return false;
        }
    }
}
