/*
 * Copies all workflow entries read from the SQLite-backed workflow provider into the
 * IWorkflowProvider target in one bulk add. Exceptions are not caught here, so they propagate to
 * whatever runs the upgrade step.
 */
using Core.Provider;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using StorageProvider = Provider.SqlLite.WorkflowProvider;

namespace EvviNo.Hub.Storage.LiteDB.Upgrade
{
    public class WorkFlowUpgradeProvider : IStorageUpgradeProvider
    {
        private readonly StorageProvider sqlLiteWorkflowProvider;
        private readonly IWorkflowProvider workflowProvider;
        private readonly ILogger<WorkFlowUpgradeProvider> logger;

        public WorkFlowUpgradeProvider(StorageProvider sqlLiteWorkflowProvider,
                                       IWorkflowProvider workflowProvider,
                                       ILogger<WorkFlowUpgradeProvider> logger)
        {
            this.sqlLiteWorkflowProvider = sqlLiteWorkflowProvider;
            this.workflowProvider = workflowProvider;
            this.logger = logger;
        }

        public async Task UpgradeAsync()
        {
            var entries = await sqlLiteWorkflowProvider.GetAllAsync().ConfigureAwait(false);
            
            // The null-conditional comparison is false for a null result, so a null list and an
            // empty list both take the no-entries branch and nothing is written.
            if (entries?.Count > 0)
            {
                logger.LogDebug("Number of rows migrated for WorkflowProvider : {count}", entries.Count);

                await workflowProvider.AddAllAsync(entries).ConfigureAwait(false);
            }
            else
            {
                logger.LogDebug("No entries found for WorkflowProvider");
            }
        }
    }
}
