/*
 * Copies the workflows returned by the SQLite workflow repository into the LiteDB workflow
 * repository, with one save per workflow in the order they are read. When the storage upgrade
 * handler runs this step, an exception here ends the migration as failed.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading.Tasks;
using StorageRepo = Provider.LiteDB.WorkflowRepository;
using StorageProvider = Provider.SqlLite.WorkflowRepository;

namespace EvviNo.Hub.Storage.LiteDB.Upgrade
{
    public class WorkflowUpgradeRepository : IStorageUpgradeProvider
    {
        private readonly StorageProvider sqlLiteWorkflowRepository;
        private readonly StorageRepo workflowRepository;
        private readonly ILogger<WorkflowUpgradeRepository> logger;

        public WorkflowUpgradeRepository(StorageProvider sqlLiteWorkflowRepository,
                                         StorageRepo workflowRepository,
                                         ILogger<WorkflowUpgradeRepository> logger)
        {
            this.sqlLiteWorkflowRepository = sqlLiteWorkflowRepository;
            this.workflowRepository = workflowRepository;
            this.logger = logger;
        }

        public async Task UpgradeAsync()
        {
            // Materializing the list first means the whole set is read from SQLite before any
            // write to LiteDB starts.
            var entries = sqlLiteWorkflowRepository.GetWorkflows().ToList();
            
            if(entries != null && entries.Count > 0)
            {
                logger.LogDebug("Number of rows migrated for Workflow : {count}", entries.Count);

                foreach (var entry in entries)
                {
                    // Sequential awaits keep only one write in flight at a time; a failure partway
                    // leaves the earlier workflows saved and the rest unsaved.
                    await workflowRepository.SaveWorkflowAsync(entry).ConfigureAwait(false);
                }
            }
            else
            {
                logger.LogDebug("No entries found for Workflow");
            }
        }
    }
}
