using System.Linq;

namespace EvviNo.Hub.Storage.LiteDB.Providers.Providers.Workflow
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using LanvaRen.UEM.WorkflowEngine;
    using LanvaRen.UEM.WorkflowEngine.Interfaces;
    using Provider.LiteDB;
    using global::Storage.Common;

    /// <summary>
    /// Implements functions from the interface 'IWorkflowStepLogRepository' to manage the workflow execution step logs in LiteDB.
    /// </summary>
    public class WorkflowStepLogProvider : IWorkflowStepLogRepository
    {
        private readonly IDbContext dbContext;

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowStepLogProvider"/> class.
        /// </summary>
        /// <param name="dbContext">LiteDB Connection</param>
        public WorkflowStepLogProvider(IDbContext dbContext)
        {
            this.dbContext = dbContext;
        }

        /// <summary>
        /// Adds or updates the workflow step log.
        /// </summary>
        /// <param name="stepLogModel">Log Model</param>
        public async Task<bool> AddOrUpdateWorkflowStepLogAsync(WorkflowStepLogModel stepLogModel)
        {
            using var storageContext = this.dbContext.GetAsyncStorageContext();
            var existingLogs = await storageContext.WorkflowStepLogRepository
                .GetManyAsync(x => x.WorkflowUuid == stepLogModel.WorkflowUuid && x.StepUuid == stepLogModel.StepUuid)
                .ConfigureAwait(continueOnCapturedContext: false);

            var existingLog = existingLogs.FirstOrDefault();
            if (existingLog != null)
            {
                await storageContext.WorkflowStepLogRepository
                    .DeleteAsync(existingLog).ConfigureAwait(continueOnCapturedContext: false);
            }

            // Add the new log
            return await storageContext.WorkflowStepLogRepository
                .InsertAsync(stepLogModel.ToWorkflowStepLogModel()).ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        /// Returns the workflow step log.
        /// </summary>
        /// <returns>Workflow step Log</returns>
        /// <param name="workflowUuid">Workflow UUID</param>
        /// <param name="stepUuid">Step UUID</param>
        public async Task<WorkflowStepLogModel?> GetWorkflowStepLogAsync(Guid workflowUuid, Guid stepUuid)
        {
            using var storageContext = this.dbContext.GetAsyncStorageContext();
            var dbData = await storageContext.WorkflowStepLogRepository.GetManyAsync(x => x.WorkflowUuid == workflowUuid && x.StepUuid == stepUuid)
                .ConfigureAwait(continueOnCapturedContext: false);

            var logModel = dbData.FirstOrDefault();
            return logModel?.ToWorkflowStepLogModel();
        }

        /// <summary>
        /// Returns the workflow step logs for a set of exeuctions.
        /// </summary>
        /// <returns>Workflow step Log list</returns>
        /// <param name="executionIds">List of Execution Ids</param>
        public async Task<List<WorkflowStepLogModel>?> GetWorkflowStepLogsAsync(IReadOnlyList<string> executionIds)
        {
            HashSet<Guid> executionUuids = executionIds.Select(Guid.Parse).ToHashSet();
            using var storageContext = this.dbContext.GetAsyncStorageContext();
            var dbData = await storageContext.WorkflowStepLogRepository
                .GetManyAsync(x => executionUuids.Contains(x.ExecutionId))
                .ConfigureAwait(continueOnCapturedContext: false);

            return dbData.Select(x => x?.ToWorkflowStepLogModel()).ToList();
        }
    }
}
