/*
 * Loads and saves workflow status report history, converting between WorkflowStatusReportingModel
 * and stored entities. Each call opens and disposes its own storage context from the injected
 * IDbContext.
 */
using System.Linq;

namespace Provider.LiteDB
{
    using System;
    using System.Collections.Generic;
    using LanvaRen.UEM.WorkflowEngine.Models;
    using VELVEREN.Win32.Utilities.Extensions;
    using Core.Provider;
    using Microsoft.Extensions.Logging;
    using Storage.Common;
    using Storage.Contexts;
    using EvviNo.Hub.Logging;

    public class WorkflowStatusReportHistoryProvider : IWorkflowStatusReportHistoryProvider
    {
        private readonly IDbContext dbContext;

        public WorkflowStatusReportHistoryProvider(IDbContext dbContext)
        {
            this.dbContext = dbContext;
        }

        public async System.Threading.Tasks.Task<IList<WorkflowStatusReportingModel>> LoadAsync(
            IReadOnlyList<Guid> workflowUuids)
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                // Stored uuids are compared as strings, so the set holds each Guid's ToString
                // form; an empty list matches no rows.
                var workflowUuidSet = workflowUuids.Select(w => w.ToString()).ToHashSet();

                return (await storageContext.WorkflowStatusReportHistoryRepository
                               .GetManyAsync(x => workflowUuidSet.Contains(x.WorkflowUuid)).ConfigureAwait(false))
                    .Select(x => x.ToWorkflowStatusReportingModel()).ToList();
            }
        }

        public async System.Threading.Tasks.Task<bool> SaveAsync(IList<WorkflowStatusReportingModel> models)
        {
            try
            {
                using (var storageContext = this.dbContext.GetAsyncStorageContext())
                {
                    // The Select is deferred, so conversion runs during the upsert, inside the
                    // try.
                    var entities = models.Select(x => x.ToWorkflowStatusReportingEntity());
                    // Any non-negative result, including zero, counts as success.
                    return await storageContext.WorkflowStatusReportHistoryRepository.UpsertManyAsync(entities).ConfigureAwait(false) >= 0;
                }
            }
            catch (Exception ex)
            {
                // Unlike LoadAsync, failures are logged with the serialized models and returned as
                // false, not rethrown.
                Log.Logger.LogError(ex, "Failed to save the workflow status history {models}", models.TrySerialize());
                return false;
            }
        }
    }
}
