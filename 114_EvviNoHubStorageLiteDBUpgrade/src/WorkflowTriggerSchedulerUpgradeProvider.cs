/*
 * Copies every workflow trigger scheduler record loaded from the SQLite provider into the target
 * scheduler provider. Records are saved one at a time in load order, and any exception from
 * loading or saving is left to the caller.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading.Tasks;
using Core.Provider;
using StorageProvider = Provider.SqlLite.WorkflowTriggerSchedulerProvider;

namespace EvviNo.Hub.Storage.LiteDB.Upgrade
{
    public class WorkflowTriggerSchedulerUpgradeProvider : IStorageUpgradeProvider
    {
        private readonly StorageProvider sqlLiteWorkflowTriggerSchedulerProvider;
        private readonly IWorkflowTriggerSchedulerProvider workflowTriggerSchedulerProvider;
        private readonly ILogger<WorkflowTriggerSchedulerUpgradeProvider> logger;

        public WorkflowTriggerSchedulerUpgradeProvider(StorageProvider sqlLiteWorkflowTriggerSchedulerProvider,
                                                       IWorkflowTriggerSchedulerProvider workflowTriggerSchedulerProvider,
                                                       ILogger<WorkflowTriggerSchedulerUpgradeProvider> logger)
        {
            this.sqlLiteWorkflowTriggerSchedulerProvider = sqlLiteWorkflowTriggerSchedulerProvider;
            this.workflowTriggerSchedulerProvider = workflowTriggerSchedulerProvider;
            this.logger = logger;
        }

        public async Task UpgradeAsync()
        {
            // ToList reads everything from the SQLite side before any save begins, so the source
            // is enumerated only once and the count logged below matches what is saved.
            var entries = sqlLiteWorkflowTriggerSchedulerProvider.LoadAll().ToList();

            if (entries != null && entries.Count > 0)
            {
                logger.LogDebug("Number of rows migrated for WorkflowTriggerScheduler : {count}", entries.Count);

                foreach (var entry in entries)
                {
                    // Saves are awaited one by one; if one throws, the records before it are
                    // already saved and the rest are skipped.
                    await workflowTriggerSchedulerProvider.SaveAsync(entry);
                }
            }
            else
            {
                logger.LogDebug("No entries found for WorkflowTriggerScheduler");
            }
        }
    }
}
