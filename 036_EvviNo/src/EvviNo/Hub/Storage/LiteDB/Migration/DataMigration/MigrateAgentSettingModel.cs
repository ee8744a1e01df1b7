/*
 * Rebuilds the agent setting collection into plain Key/Value rows. IsMigrationRequired reports
 * true only when the collection has documents and at least one of them has a "Key" field.
 * MigrateAsync reads every document and calls RenameTable. It then merges rows keyed by "Key" with
 * rows keyed by "_id" into one dictionary, inserts the result through InsertAllAsync and calls
 * DropTable. If anything throws, it calls RevertTable instead.
 */
using Core.Model;
using LiteDB;
using Microsoft.Extensions.Logging;
using Provider.LiteDB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace EvviNo.Hub.Storage.LiteDB.Migration.DataMigration
{
    public class MigrateAgentSettingModel : MigrateData<AgentSettingModel>
    {
        private readonly ILogger<MigrateAgentSettingModel> logger;


        public MigrateAgentSettingModel(IDbContext dbContext, ILogger<MigrateAgentSettingModel> logger) : base(dbContext)
        {
            this.logger = logger;
        }

        public override bool IsMigrationRequired()
        {
            try
            {
                // An empty collection returns false before the Key check. Any exception is logged
                // and also yields false, so a failed check skips migration.
                IEnumerable<BsonDocument> lstOfDocuments = Get().FindAll();
                if (!lstOfDocuments.Any())
                {
                    return false;
                }
                return lstOfDocuments.Any(b => b.ContainsKey("Key"));
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to determine if migration is required for Agent Setting table");
            }
            return false;
        }

        public override async Task<bool> MigrateAsync()
        {
            try
            {
                logger.LogInformation("Attempting Migration...");
                // ToList materializes the documents before RenameTable is called, so the rows
                // merged below are the ones Get returned at this point.
                var allDocs = Get().FindAll().ToList();
                if (RenameTable())
                {
                    // Only documents whose "Key" is not blank and not the literal text "null" are
                    // kept. They are merged first so the _id rows below can override them.
                    IEnumerable<AgentSettingModel> AgentSettingModels = allDocs.Where(b => b.ContainsKey("Key") && !string.IsNullOrWhiteSpace(b["Key"].AsString) && b["Key"].AsString != "null").Select(b => new AgentSettingModel()
                    {
                        Key = b["Key"].AsString,
                        Value = b["Value"].AsString
                    });

                    Dictionary<string, string> dicAgentSettingModel = new Dictionary<string, string>();

                    foreach (AgentSettingModel acs in AgentSettingModels)
                    {
                        // On a duplicate Key the first value seen is kept and later ones are only
                        // logged.
                        if (!dicAgentSettingModel.ContainsKey(acs.Key))
                        {
                            logger.LogInformation("Adding Key for migration {key}", acs.Key);
                            dicAgentSettingModel.Add(acs.Key, acs.Value);
                        }
                        else
                        {
                            logger.LogInformation("Found duplicate values for {key}", acs.Key);
                        }
                    }

                    // Documents without a "Key" field use their _id as the key and overwrite by
                    // indexer. For example, Key rows A=1 and A=2 plus an _id row A=3 end as the
                    // single pair A=3.
                    IEnumerable<AgentSettingModel> agentSettings = allDocs.Where(b => !b.ContainsKey("Key") && !string.IsNullOrWhiteSpace(
                    b["_id"].AsString) && b["_id"].AsString != "null").Select(b => new AgentSettingModel()
                    {
                        Key = b["_id"].AsString,
                        Value = b["Value"].AsString
                    });

                    foreach (AgentSettingModel agent in agentSettings)
                    {
                        dicAgentSettingModel[agent.Key] = agent.Value;
                    }

                    logger.LogInformation("Inserting data {noOfRecords}", dicAgentSettingModel.Count);
                    var toInsert = dicAgentSettingModel.Select(x => new AgentSettingModel() { Key = x.Key, Value = x.Value });

                    var result = await InsertAllAsync(toInsert).ConfigureAwait(false);
                    logger.LogInformation("Data inserted {noOfRecords}", result);
                    logger.LogInformation("Dropping table {success}", DropTable());
                    return true;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to migrate Agent Setting table");
                logger.LogInformation("Reverting table {success}", RevertTable());
            }
            // Reached when RenameTable returns false, or after the catch block has called
            // RevertTable.
            return false;
        }
    }
}
