using Core.Model;

using LiteDB;

using Microsoft.Extensions.Logging;

using Provider.LiteDB;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using EvviNo.Hub.Storage.LiteDB.Migration.DataMigration.Entities;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace EvviNo.Hub.Storage.LiteDB.Migration.DataMigration
{
    public class MigrateAppDependencyModel : MigrateData<Core.Model.AppDependencyModel>
    {
        private readonly ILogger<MigrateAppDependencyModel> logger;

        public MigrateAppDependencyModel(IDbContext dbContext, ILogger<MigrateAppDependencyModel> logger) : base(dbContext)
        {
            Enforce.NotNull(logger, nameof(logger));
            this.logger = logger;
        }

        /// <summary>
        /// Condition: Rows are greater than 0 - to confirm table is not empty.
        /// Requirement: Verify the first row is the row we are looking for - to confirm it is the table we intend to update
        /// Condition: First row should contain DependencyId and no ApplicationId - to confirm it is the old table.
        /// </summary>
        /// <returns></returns>
        public override bool IsMigrationRequired()
        {
            try
            {
                ILiteCollection<BsonDocument> rep = Get();
                return (rep.Count() > 0 && rep.FindAll().First().ContainsKey("DependencyId")) &&
                    !rep.FindAll().First().ContainsKey("ApplicationId");
            }
            catch (Exception e)
            {
                logger.LogError(e, nameof(MigrateAppDependencyModel));
            }
            return true;
        }

        public override async Task<bool> MigrateAsync()
        {
            try
            {
                logger.LogInformation("Attempting Migration...");

                if (RenameTable())
                {
                    logger.LogInformation("Renamed table");
                    var allDocs = GetDataSet<Entities.AppDependencyModel>().FindAll();

                    var toInsert = new List<Core.Model.AppDependencyModel>();
                    foreach (var item in allDocs)  //using a foreach loop as explicit casting option with items is not available with Select statement
                    {
                        toInsert.Add(new Core.Model.AppDependencyModel {
                            ApplicationId = item.Id,
                            DependencyId = item.DependencyId,
                        });
                    }

                    logger.LogInformation("Inserting data {noOfRecords}", toInsert.Count);
                    var result = await InsertAllAsync(toInsert).ConfigureAwait(false);
                    logger.LogInformation("Data inserted {noOfRecords}", result);
                    logger.LogInformation("Dropping table {success}", DropTable());
                    return true;
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, nameof(MigrateAppDependencyModel));
                logger.LogInformation("Reverting table {success}", RevertTable());
            }
            return false;
        }
    }
}
