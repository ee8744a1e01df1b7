/*
 * Reads and writes per-device workflow progress: one workflow status record per workflow and
 * context identifier, plus step status records keyed by step uuid and context identifier. Each
 * public method opens its own async storage context from the injected IDbContext and disposes it
 * before returning, so no storage session is kept between calls. Read methods turn entities into
 * DeviceWorkflow or DeviceWorkflowStep models, and for every step with execution info they fill
 * the execution logs from the separate step log repository. Writing step statuses goes in three
 * phases: step logs first (which sets execution ids), then step status updates and inserts, then a
 * LastModifiedOn touch on the affected workflow statuses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using LanvaRen.UEM.WorkflowEngine;
using LanvaRen.UEM.WorkflowEngine.Entity;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using Core.Model;
using Microsoft.Extensions.Logging;
using Storage.Contexts;
using EvviNo.Hub.Logging;

namespace Provider.LiteDB
{
    using Storage.Common;
    using WorkflowStepStatus = LanvaRen.UEM.WorkflowEngine.WorkflowStepStatus;
    /// <summary>
    ///     Workflow status repository implementation.
    /// </summary>
    public class WorkflowStatusRepository : IWorkflowStatusRepository
    {
        /// <summary>
        /// Source of a fresh storage context for each method call; entity uuids in that storage are
        /// compared as strings, so every Guid argument is converted with ToString before querying.
        /// </summary>
        private readonly IDbContext dbContext;

        /// <summary>
        /// Step log store used in two directions: reads attach ExecutionLogs to returned step
        /// models, and AddOrUpdateWorkflowStepLogs writes logs before step statuses are saved.
        /// </summary>
        private readonly IWorkflowStepLogRepository workflowStepLogProvider;

        public WorkflowStatusRepository(IDbContext dbContext, IWorkflowStepLogRepository workflowStepLogProvider)
        {
            this.dbContext = dbContext;
            this.workflowStepLogProvider = workflowStepLogProvider;
        }

        /// <summary>
        ///     Gets the workflow steps statuses.
        /// </summary>
        /// <param name="workflowUuid">The workflow uuid.</param>
        /// <param name="deviceUuid">The device uuid.</param>
        /// <param name="scope">The Step Scope.</param>
        /// <returns>Device Workflow status list.</returns>
        public async Task<IReadOnlyList<DeviceWorkflowStep>> GetWorkflowStepsStatusesAsync(Guid workflowUuid, Guid deviceUuid, string scope = null)
        {
            string workflowUuidString = string.Empty;
            string deviceUuidString = string.Empty;
            using (ILiteDbContextAsync storageContext = this.dbContext.GetAsyncStorageContext())
            {
                workflowUuidString = workflowUuid.ToString();
                // With a null scope only the workflow uuid filters steps; otherwise a step must
                // also have exactly that Scope string. Guid.ToString gives the lowercase
                // hyphenated form, so stored uuids must use the same format to match.
                var workflowSteps = await storageContext.WorkflowStepRepository.GetManyAsync(
                    scope == null
                        ? s => s.WorkflowUuid == workflowUuidString
                        : s => s.WorkflowUuid == workflowUuidString && s.Scope == scope).ConfigureAwait(false);
                var workflowStepsList = workflowSteps.ToList();

                deviceUuidString = deviceUuid.ToString();
                // Loads every step status of the device across all workflows, then the in-memory
                // Join keeps only statuses whose StepUuid matches a step loaded above, returning
                // the status entity. Example: the device has statuses for steps A, B and C and the
                // workflow (or scope) has steps A and C, so A and C come back. A step uuid listed
                // twice among the steps would make its status appear twice.
                var status = (await storageContext.WorkflowStepStatusRepository
                                     .GetManyAsync(ws => ws.ContextIdentifier == deviceUuidString).ConfigureAwait(false)).ToList().Join(
                        workflowStepsList,
                        ws => ws.StepUuid,
                        step => step.Uuid,
                        (ws, step) => ws);

                // The caller's workflowUuid is passed into the conversion, so every returned model
                // carries the requested workflow.
                var deviceWorkflowStepModels = status.Select(s => s.ToDeviceWorkflowStepModel(workflowUuid)).ToList();
                // Logs are fetched with one awaited call per step, in order; a step with no stored
                // log gets null ExecutionLogs through the null-conditional.
                foreach (var model in from model in deviceWorkflowStepModels
                                      where model.StepExecutionInfo != null
                                      select model)
                {
                    model.StepExecutionInfo.ExecutionLogs =
                        (await this.workflowStepLogProvider.GetWorkflowStepLogAsync(workflowUuid, model.StepUuid).ConfigureAwait(false))?.ExecutionLogs;
                }

                // An empty list, never null, is returned when nothing matches.
                return deviceWorkflowStepModels;
            }
        }

        /// <summary>
        ///     Gets the workflow steps based on status.
        /// </summary>
        /// <param name="workflowUuid">The workflow uuid.</param>
        /// <param name="deviceUuid">The device uuid.</param>
        /// <param name="workflowStepStatus">Status of the workflow step.</param>
        /// <returns>the list of <see cref="DeviceWorkflowStep" /></returns>
        public async Task<IReadOnlyList<DeviceWorkflowStep>> GetWorkflowStepsByStatusAsync(Guid workflowUuid, Guid deviceUuid, WorkflowStepStatus workflowStepStatus)
        {
            string workflowUuidString = string.Empty;
            string deviceUuidString = string.Empty;
            string workflowStepStatusString = string.Empty;
            using (ILiteDbContextAsync storageContext = this.dbContext.GetAsyncStorageContext())
            {
                workflowUuidString = workflowUuid.ToString();
                // No scope filter here, so steps of every scope in the workflow are considered.
                var workflowSteps = await storageContext.WorkflowStepRepository
                                        .GetManyAsync(s => s.WorkflowUuid == workflowUuidString).ConfigureAwait(false);
                var workflowStepsList = workflowSteps.ToList();

                deviceUuidString = deviceUuid.ToString();
                // Enum ToString gives the member name, for example ExecutionCompleted, which must
                // equal the stored Status string for a record to match.
                workflowStepStatusString = workflowStepStatus.ToString();
                // The status filter is applied in the storage query together with the device
                // filter; the Join then narrows the result to this workflow's steps, as in
                // GetWorkflowStepsStatusesAsync.
                var status = (await storageContext.WorkflowStepStatusRepository
                                  .GetManyAsync(ws => ws.ContextIdentifier == deviceUuidString && ws.Status == workflowStepStatusString).ConfigureAwait(false))
                             .ToList().Join(
                                  workflowStepsList,
                                  ws => ws.StepUuid,
                                  step => step.Uuid,
                                  (ws, step) => ws);

                var deviceWorkflowStepModels = status.Select(s => s.ToDeviceWorkflowStepModel(workflowUuid)).ToList();
                foreach (var model in from model in deviceWorkflowStepModels
                                      where model.StepExecutionInfo != null
                                      select model)
                {
                    model.StepExecutionInfo.ExecutionLogs =
                        (await this.workflowStepLogProvider.GetWorkflowStepLogAsync(workflowUuid, model.StepUuid).ConfigureAwait(false))?.ExecutionLogs;
                }

                return deviceWorkflowStepModels;
            }
        }

        /// <summary>
        ///     Gets the workflow status.
        /// </summary>
        /// <param name="workflowUuid">The workflow uuid.</param>
        /// <param name="deviceUuid">The device uuid.</param>
        /// <returns>the <see cref="DeviceWorkflow" />.</returns>
        public async Task<DeviceWorkflow> GetWorkflowStatusAsync(Guid workflowUuid, Guid deviceUuid)
        {
            var workflowUuidString = workflowUuid.ToString();
            var deviceUuidString = deviceUuid.ToString();
            using (ILiteDbContextAsync storageContext = this.dbContext.GetAsyncStorageContext())
            {
                // SingleOrDefault returns null when the device has no status for the workflow and
                // throws InvalidOperationException if more than one record matches.
                return (await storageContext.WorkflowStatusRepository
                       .GetManyAsync(s => s.WorkflowUuid == workflowUuidString && s.ContextIdentifier == deviceUuidString).ConfigureAwait(false)).SingleOrDefault()?.ToDeviceWorkflowModel();
            }
        }

        /// <summary>
        ///     Adds or updates a workflow status.
        /// </summary>
        /// <param name="deviceWorkflowStatus">The device workflow status.</param>
        /// <returns>true if add or update is successful otherwise false.</returns>
        public async Task<bool> AddOrUpdateWorkflowStatusAsync(DeviceWorkflow deviceWorkflowStatus)
        {
            var workflowUuidString = deviceWorkflowStatus.WorkflowUuid.ToString();
            var deviceUuidString = deviceWorkflowStatus.DeviceUuid.ToString();
            using (ILiteDbContextAsync storageContext = this.dbContext.GetAsyncStorageContext())
            {
                // The existing record, or null when none exists, is handed to
                // ToWorkflowStatusEntity so an update can build on the stored entity rather than
                // replace it blindly.
                var existingDeviceWorkflowStatus = (await storageContext.WorkflowStatusRepository
                                                           .GetManyAsync(
                                                               s => s.WorkflowUuid == workflowUuidString && s.ContextIdentifier == deviceUuidString).ConfigureAwait(false))
                                                   .SingleOrDefault();
                var db = deviceWorkflowStatus.ToWorkflowStatusEntity(existingDeviceWorkflowStatus);
                // Upsert covers both the insert and the update case; its boolean result is
                // returned as is.
                return await storageContext.WorkflowStatusRepository.UpsertAsync(db).ConfigureAwait(false);
            }
        }

        /// <summary>
        ///     Adds or updates a collection of workflow step statuses.
        /// </summary>
        /// <param name="deviceWorkflowStepStatuses">The device workflow step statuses.</param>
        /// <returns>true if add or update is successful otherwise false.</returns>
        public async Task<bool> AddOrUpdateWorkflowStepStatusAsync(IReadOnlyList<DeviceWorkflowStep> deviceWorkflowStepStatuses)
        {
            // Only the list is copied; AddOrUpdateWorkflowStepLogs sets ExecutionId on the same
            // DeviceWorkflowStep objects, so the caller's items change too.
            var stepStatuses = new List<DeviceWorkflowStep>(deviceWorkflowStepStatuses);
            // Logs are written before the status entities are built so that any ExecutionId
            // assigned there is already on the step when it is converted and stored.
            stepStatuses = await this.AddOrUpdateWorkflowStepLogs(stepStatuses)
                               .ConfigureAwait(false);
            using (ILiteDbContextAsync storageContext = this.dbContext.GetAsyncStorageContext())
            {
                // The query filters by step uuid only, across all contexts; matching on device
                // happens in memory below.
                var stepIds = stepStatuses.Select(s => s.StepUuid.ToString()).ToHashSet();
                var existingEntities =
                    (await storageContext.WorkflowStepStatusRepository
                        .GetManyAsync(s => stepIds.Contains(s.StepUuid)).ConfigureAwait(false)).ToList();

                // A step is new when no loaded entity has both its step uuid and its device uuid,
                // and an update when one does. Example: an entity exists for step A on device D1,
                // so A on D1 is an update and A on D2 is new. Both sequences are lazy, but
                // existingEntities is a fixed list, so inserts below cannot move a step into the
                // updates.
                var newSteps = stepStatuses.Where(ss => existingEntities.All(s => s.StepUuid != ss.StepUuid.ToString() || s.ContextIdentifier != ss.DeviceUuid.ToString()));
                var updates = stepStatuses.Where(ss => existingEntities.Any(s => s.StepUuid == ss.StepUuid.ToString() && s.ContextIdentifier == ss.DeviceUuid.ToString()));

                // Combined with every write result; one false makes the whole call return false,
                // but later writes still run.
                bool status = true;
                foreach (var step in updates)
                {
                    try
                    {
                        var stepUuidString = step.StepUuid.ToString();
                        var deviceUuidString = step.DeviceUuid.ToString();
                        // Single throws if two loaded records share the same step and context; the
                        // exception is logged and rethrown, stopping the remaining writes while
                        // earlier ones stay stored.
                        var db = existingEntities
                                 .Single(e => e.StepUuid == stepUuidString && e.ContextIdentifier == deviceUuidString);
                        // The conversion copies the step's values onto the loaded entity in place,
                        // so that same entity is what gets updated.
                        step.ToWorkflowStepStatusEntity(db);
                        status &= await storageContext.WorkflowStepStatusRepository.UpdateAsync(db)
                                     .ConfigureAwait(false);
                    }
                    catch (Exception e)
                    {
                        Log.Logger.LogError(e, "Exception adding or updating workflows.");
                        throw;
                    }
                }

                foreach (var step in newSteps)
                {
                    // Passing default (null) makes the conversion create a fresh entity for
                    // insertion.
                    var db = step.ToWorkflowStepStatusEntity(default);
                    status &= await storageContext.WorkflowStepStatusRepository.UpsertAsync(db).ConfigureAwait(false);
                }

                // Every workflow status record of the touched workflows is stamped, for all
                // contexts, not only the devices whose steps changed.
                var workflowIds = stepStatuses.Select(s => s.WorkflowUuid.ToString()).ToHashSet();
                var workflows = await storageContext.WorkflowStatusRepository
                                    .GetManyAsync(s => workflowIds.Contains(s.WorkflowUuid))
                                    .ConfigureAwait(false);
                foreach (var workflow in workflows)
                {
                    // Local time is used here, while GetModel stamps logs with UTC.
                    workflow.LastModifiedOn = DateTime.Now;
                    status &= await storageContext.WorkflowStatusRepository.UpdateAsync(workflow)
                                 .ConfigureAwait(false);
                }

                return status;
            }
        }

        /// <summary>
        ///     Gets the workflow steps based on step uuids.
        /// </summary>
        /// <param name="stepUuids">The step uuids.</param>
        /// <param name="contextIdentifier">The context uuid.</param>
        /// <returns>the list of <see cref="DeviceWorkflowStep" />.</returns>
        public async Task<IReadOnlyList<DeviceWorkflowStep>> GetWorkflowStepsStatusesAsync(IEnumerable<Guid> stepUuids, Guid contextIdentifier)
        {
            using (ILiteDbContextAsync storageContext = this.dbContext.GetAsyncStorageContext())
            {
                // A HashSet keeps the membership test in the filter cheap when many step uuids are
                // requested.
                var stepUuidStringSet = stepUuids.Select(u => u.ToString()).ToHashSet();
                var contextIdentifierString = contextIdentifier.ToString();
                var status = (await storageContext.WorkflowStepStatusRepository
                                  .GetManyAsync(s =>
                                                    stepUuidStringSet.Contains(s.StepUuid) &&
                                                    s.ContextIdentifier == contextIdentifierString).ConfigureAwait(false));

                // Guid.Empty is passed because no workflow uuid is supplied; the log lookup below
                // uses the model's WorkflowUuid as the conversion produced it.
                var deviceWorkflowStepModels = status.Select(s => s.ToDeviceWorkflowStepModel(Guid.Empty)).ToList();
                foreach (var model in from model in deviceWorkflowStepModels
                                      where model.StepExecutionInfo != null
                                      select model)
                {
                    model.StepExecutionInfo.ExecutionLogs =
                        (await this.workflowStepLogProvider.GetWorkflowStepLogAsync(model.WorkflowUuid, model.StepUuid).ConfigureAwait(false))?.ExecutionLogs;
                }

                return deviceWorkflowStepModels;
            }
        }

        /// <summary>
        ///     Gets the workflow step status.
        /// </summary>
        /// <param name="stepUuid">The step uuid.</param>
        /// <param name="contextIdentifier">The context uuid.</param>
        /// <returns>The workflow step status <see cref="DeviceWorkflowStep" />.</returns>
        public async Task<DeviceWorkflowStep> GetWorkflowStepStatusAsync(Guid stepUuid, Guid contextIdentifier)
        {
            using (ILiteDbContextAsync storageContext = this.dbContext.GetAsyncStorageContext())
            {
                var stepUuidString = stepUuid.ToString();
                var contextIdentifierString = contextIdentifier.ToString();
                // SingleOrDefault gives null when no status exists, and the method then returns
                // null; more than one match throws InvalidOperationException.
                var status = (await storageContext.WorkflowStepStatusRepository
                                  .GetManyAsync(s =>
                                                    s.StepUuid == stepUuidString &&
                                                    s.ContextIdentifier == contextIdentifierString).ConfigureAwait(false)).SingleOrDefault();

                var deviceWorkflowStepModel = status?.ToDeviceWorkflowStepModel(Guid.Empty);
                // Logs are attached only when the model exists and has execution info, otherwise
                // the model is returned unchanged.
                if (deviceWorkflowStepModel?.StepExecutionInfo != null)
                {
                    deviceWorkflowStepModel.StepExecutionInfo.ExecutionLogs =
                        (await this.workflowStepLogProvider.GetWorkflowStepLogAsync(deviceWorkflowStepModel.WorkflowUuid, deviceWorkflowStepModel.StepUuid).ConfigureAwait(false))?.ExecutionLogs;
                }

                return deviceWorkflowStepModel;
            }
        }

        /// <summary>
        ///     Checks for in exec.
        /// </summary>
        /// <param name="workflowUuid">The workflow uuid.</param>
        /// <param name="contextIdentifier">The context uuid.</param>
        /// <param name="scope">The Step Scope.</param>
        /// <returns>true if the workflow has step statuses and all of them are ExecutionCompleted otherwise false.</returns>
        public async Task<bool> CheckAllStepsInExecutionCompletedAsync(Guid workflowUuid, Guid contextIdentifier, string scope = null)
        {
            var workflowUuidString = workflowUuid.ToString();
            using (ILiteDbContextAsync storageContext = this.dbContext.GetAsyncStorageContext())
            {
                var workflowSteps = await storageContext.WorkflowStepRepository.GetManyAsync(
                    scope == null
                        ? s => s.WorkflowUuid == workflowUuidString
                        : s => s.WorkflowUuid == workflowUuidString && s.Scope == scope).ConfigureAwait(false);
                var workflowStepsList = workflowSteps.ToList();

                var contextIdentifierString = contextIdentifier.ToString();
                var statusString = WorkflowStepStatus.ExecutionCompleted.ToString();
                // All statuses of the context are loaded and filtered to this workflow's steps by
                // the Join below, not by the storage query.
                var statuses = (await storageContext.WorkflowStepStatusRepository
                                    .GetManyAsync(ws => ws.ContextIdentifier == contextIdentifierString).ConfigureAwait(false)).ToList();

                // Inner join: steps that have no status for this context drop out. Example: steps
                // A, B and C with A and B ExecutionCompleted and no record for C yields two
                // entries, both completed, so the method returns true.
                var status = workflowStepsList.Join(
                    statuses,
                    step => step.Uuid,
                    ws => ws.StepUuid,
                    (step, ws) => new { step.Scope, ws.Status });

                // Any is required because All is true for an empty sequence; without it a workflow
                // with no statuses for the context would count as completed.
                return status.Any() && status.All(s => s.Status == statusString);
            }
        }

        /// <summary>
        ///     Deletes all workflow statuses.
        /// </summary>
        /// <param name="workflowUuid">The workflow uuid.</param>
        /// <returns>true if workflow status is deleted successfully otherwise false.</returns>
        public async Task<bool> DeleteFullWorkflowStatusAsync(Guid workflowUuid)
        {
            var workflowUuidString = workflowUuid.ToString();
            using (ILiteDbContextAsync storageContext = this.dbContext.GetAsyncStorageContext())
            {
                var workflowSteps = await storageContext.WorkflowStepRepository
                                        .GetManyAsync(s => s.WorkflowUuid == workflowUuidString)
                                        .ConfigureAwait(false);
                // Step uuids of the workflow, used to find their status records for every context.
                var stepUuidStringSet = workflowSteps.Select(s => s.Uuid).ToHashSet();

                var workflowStepStatus = await storageContext.WorkflowStepStatusRepository
                                             .GetManyAsync(ws => stepUuidStringSet.Contains(ws.StepUuid))
                                             .ConfigureAwait(false);
                // Joining steps to statuses yields one StepUuid per status record, so a step
                // recorded for several contexts appears several times in the list given to
                // DeleteManyAsync.
                var workflowStepStatusUuidList = workflowSteps
                           .Join(
                               workflowStepStatus,
                               step => step.Uuid,
                               ws => ws.StepUuid,
                               (step, ws) => ws.StepUuid).ToList();
                // Any returned count, zero included, counts as success for this step.
                var status = (await storageContext.WorkflowStepStatusRepository.DeleteManyAsync(workflowStepStatusUuidList)
                                  .ConfigureAwait(false)) >= 0;

                var workflowStatuses = await storageContext.WorkflowStatusRepository
                                           .GetManyAsync(s => s.WorkflowUuid == workflowUuidString)
                                           .ConfigureAwait(false);
                // Only one workflow status record is expected for the workflow across all
                // contexts; SingleOrDefault throws if several exist, leaving the step statuses
                // already deleted.
                var workflowStatus = workflowStatuses.SingleOrDefault();
                if (workflowStatus != null)
                {
                    status &= (await storageContext.WorkflowStatusRepository.DeleteAsync(workflowStatus)
                                            .ConfigureAwait(false)) >= 0;
                }

                // Log entities store WorkflowUuid as a Guid, so here it is compared directly
                // without string conversion.
                var workflowStepLogModelList = (await
                                                    storageContext.WorkflowStepLogRepository.GetManyAsync(x => x.WorkflowUuid == workflowUuid)
                                                        .ConfigureAwait(false)).ToList();
                // The delete is skipped when no logs exist, because the check below requires more
                // than zero removed records.
                if (workflowStepLogModelList.Count > 0)
                {
                    status &= (await storageContext.WorkflowStepLogRepository.DeleteManyAsync(workflowStepLogModelList)
                                            .ConfigureAwait(false)) > 0;
                }

                return status;
            }
        }

        /// <summary>
        /// Ensures each step's log record carries an execution id before the step is stored, and
        /// writes the log when the step has logs or a prior log with an id exists. Returns a new
        /// list holding the same, now updated, step objects.
        /// </summary>
        private async Task<List<DeviceWorkflowStep>> AddOrUpdateWorkflowStepLogs(List<DeviceWorkflowStep> statuses)
        {
            var stepStatuses = new List<DeviceWorkflowStep>(statuses);
            foreach (var step in stepStatuses)
            {
                var existingLog = await this.workflowStepLogProvider.GetWorkflowStepLogAsync(step.WorkflowUuid, step.StepUuid)
                                      .ConfigureAwait(false);
                // Null execution info, null logs, or blank or whitespace-only logs all count as
                // having no logs.
                bool hasLogs = !string.IsNullOrWhiteSpace(step.StepExecutionInfo?.ExecutionLogs);
                if (existingLog != null && existingLog.ExecutionId != Guid.Empty && hasLogs)
                {
                    // Reusing the stored id keeps a log that already has an execution id tied to
                    // that execution rather than starting a new one.
                    step.StepExecutionInfo.StatusInfo.ExecutionId = existingLog.ExecutionId;
                }
                else if (hasLogs && step.StepExecutionInfo.StatusInfo.ExecutionId == Guid.Empty)
                {
                    // A new id is created only when the step has logs and neither the stored log
                    // nor the step already provides one.
                    step.StepExecutionInfo.StatusInfo.ExecutionId = Guid.NewGuid();
                }

                // A stored log with an execution id is rewritten even when the step has no logs;
                // in that case the step's null or blank ExecutionLogs value is what GetModel
                // writes.
                if (hasLogs || (existingLog != null && existingLog.ExecutionId != Guid.Empty))
                {
                    var log = this.GetModel(step, existingLog);
                    await this.workflowStepLogProvider.AddOrUpdateWorkflowStepLogAsync(log)
                        .ConfigureAwait(false);
                }
            }

            return stepStatuses;
        }

        /// <summary>
        /// Builds the log record from the step. ExecutionId prefers the step's non-empty id, then
        /// the stored log's id, then Guid.Empty; for example, a step with an empty id and a stored
        /// log with id X gets X. Generated is set to the current UTC time on every write.
        /// </summary>
        private WorkflowStepLogModel GetModel(DeviceWorkflowStep step, WorkflowStepLogModel existingLog) => new WorkflowStepLogModel
        {
            StepUuid = step.StepUuid,
            WorkflowUuid = step.WorkflowUuid,
            ExecutionLogs = step.StepExecutionInfo?.ExecutionLogs,
            ExecutionId = (step.StepExecutionInfo?.StatusInfo?.ExecutionId != null &&
                       step.StepExecutionInfo.StatusInfo.ExecutionId != Guid.Empty)
                      ? step.StepExecutionInfo.StatusInfo.ExecutionId
                      : existingLog?.ExecutionId ?? Guid.Empty,
            Generated = DateTime.UtcNow
        };
    }
}
