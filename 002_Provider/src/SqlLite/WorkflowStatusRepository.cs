/*
 * Reads and writes per-device workflow and workflow-step status rows in a local database through
 * an Entity Framework context. Every method waits on the shared Helper.AgentDatabaseSemaphore
 * before opening its own short-lived context and releases it in a finally block, so database work
 * done here by concurrent callers runs one call at a time. Identifiers are Guids in the method
 * signatures but strings in the tables, so each query compares against the Guid's ToString() form.
 * Step status rows are joined to WorkflowSteps on the step uuid whenever a workflow or scope
 * filter is needed, because those values live only on the step row. The add-or-update methods hand
 * the converter the tracked entity to update, or null to get a new entity that is then added.
 */
#pragma warning disable 1591
#pragma warning disable SA1600 // Elements should be documented
using VELVEREN.Win32.Utilities.GenericHelper;
using Provider.Helpers;
using Helper = Provider.Helpers.Helper;

namespace Provider.SqlLite
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Linq;
    using System.Threading.Tasks;
    using LanvaRen.UEM.WorkflowEngine;

    /// <summary>
    /// Repository to access workflow and step status for a device.
    /// </summary>
    public class WorkflowStatusRepository
    {
        /// <summary>
        /// Passed to every database context this repository creates.
        /// </summary>
        private readonly IHelper helper;

        public WorkflowStatusRepository(IHelper helper)
        {
            this.helper = helper;
        }

        public async Task<IReadOnlyList<DeviceWorkflowStep>> GetWorkflowStepsStatusesAsync(Guid workflowUuid, Guid deviceUuid, string scope = null)
        {
            // The wait sits before the try, so the finally block releases the semaphore only after
            // it was actually acquired.
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                // A new context per call means no entity tracking carries over between calls.
                using (var context = new awWindowsAgentProviderDbEntities(helper))
                {
                    // A null scope skips the scope filter entirely, while an empty string would
                    // still filter, matching only steps whose Scope is empty.
                    if (scope != null)
                    {
                        // The database runs the join and filters up to ToListAsync, and the
                        // conversion to DeviceWorkflowStep models then runs in memory on the
                        // loaded entities.
                        return (await context.WorkflowStepStatuses.Join(context.WorkflowSteps, ws => ws.StepUuid, step => step.Uuid, (ws, step) => new { ws, step })
                            .Where(pair => pair.step.WorkflowUuid == workflowUuid.ToString() && pair.ws.ContextIdentifier == deviceUuid.ToString() && pair.step.Scope == scope)
                            .Select(pair => pair.ws)
                            .ToListAsync()
                            .ConfigureAwait(false))
                            .Select(s => s.ToDeviceWorkflowStepModel())
                            .ToList();
                    }

                    return (await context.WorkflowStepStatuses.Join(context.WorkflowSteps, ws => ws.StepUuid, step => step.Uuid, (ws, step) => new { ws, step })
                        .Where(pair => pair.step.WorkflowUuid == workflowUuid.ToString() && pair.ws.ContextIdentifier == deviceUuid.ToString())
                        .Select(pair => pair.ws)
                        .ToListAsync()
                        .ConfigureAwait(false))
                        .Select(s => s.ToDeviceWorkflowStepModel())
                        .ToList();
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Returns the status rows of one workflow on one device that are in the given step state.
        /// </summary>
        public async Task<IReadOnlyList<DeviceWorkflowStep>> GetWorkflowStepsByStatusAsync(Guid workflowUuid, Guid deviceUuid, LanvaRen.UEM.WorkflowEngine.WorkflowStepStatus workflowStepStatus)
        {
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(helper))
                {
                    // The enum is compared by its name text, so Completed matches only rows whose
                    // Status column holds that exact string.
                    return (await context.WorkflowStepStatuses.Join(context.WorkflowSteps, ws => ws.StepUuid, step => step.Uuid, (ws, step) => new { ws, step })
                        .Where(pair => pair.step.WorkflowUuid == workflowUuid.ToString() && pair.ws.ContextIdentifier == deviceUuid.ToString() && pair.ws.Status == workflowStepStatus.ToString())
                        .Select(pair => pair.ws)
                        .ToListAsync()
                        .ConfigureAwait(false))
                        .Select(s => s.ToDeviceWorkflowStepModel())
                        .ToList();
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        public async Task<DeviceWorkflow> GetWorkflowStatusAsync(Guid workflowUuid, Guid deviceUuid)
        {
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(helper))
                {
                    // SingleOrDefaultAsync throws if two rows share the same workflow and device
                    // pair, and returns null when none exists, which the null-conditional call
                    // passes on as a null result.
                    var deviceWorkflowEntity = await context.WorkflowStatuses.Where(s => s.WorkflowUuid == workflowUuid.ToString() && s.ContextIdentifier == deviceUuid.ToString())
                                                                             .SingleOrDefaultAsync()
                                                                             .ConfigureAwait(false);

                    return deviceWorkflowEntity?.ToDeviceWorkflowModel();
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Unlike the other methods this one blocks the calling thread on the semaphore, and it
        /// returns the workflow status rows of every workflow and device, or an empty list when the
        /// table is empty.
        /// </summary>
        public IList<DeviceWorkflow> GetWorkflowStatus()
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(helper))
                {
                    var workflows = new List<DeviceWorkflow>();
                    // ToList loads all rows before the loop, so the conversions run on
                    // materialized entities.
                    foreach (Provider.WorkflowStatus status in context.WorkflowStatuses.ToList())
                    {
                        workflows.Add(status.ToDeviceWorkflowModel());
                    }

                    return workflows;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        public async Task<bool> AddOrUpdateWorkflowStatusAsync(DeviceWorkflow deviceWorkflowStatus)
        {
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(helper))
                {
                    // Looks up the single row for this workflow and device; more than one matching
                    // row makes SingleOrDefaultAsync throw.
                    var currentEntity = await context.WorkflowStatuses.SingleOrDefaultAsync(
                                                     s => s.WorkflowUuid == deviceWorkflowStatus.WorkflowUuid.ToString() &&
                                                          s.ContextIdentifier == deviceWorkflowStatus.DeviceUuid.ToString());
                    // An existing row is updated through the converter, and otherwise a new entity
                    // built from the model is added.
                    if (currentEntity != null)
                    {
                        deviceWorkflowStatus.ToWorkflowStatusEntity(currentEntity);
                    }
                    else
                    {
                        context.WorkflowStatuses.Add(deviceWorkflowStatus.ToWorkflowStatusEntity(null));
                    }

                    // True only when SaveChanges reports affected rows; an update that leaves
                    // every value unchanged can report zero and return false.
                    return context.SaveChanges() > 0;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Method to add/update into Step status table.
        /// If the status is already present for a particular step, deviceId enty for workflow:device, update the status.
        /// else add a new entry and return.
        /// </summary>
        /// <param name="deviceWorkflowStepStatuses">This is list for a deviceWorkflow.</param>
        /// <returns>result</returns>
        public async Task<bool> AddOrUpdateWorkflowStepStatusAsync(IReadOnlyList<DeviceWorkflowStep> deviceWorkflowStepStatuses)
        {
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                // This projection is deferred and gets enumerated when the query below is
                // translated into a containment check on the stored step uuids.
                var stepIds = deviceWorkflowStepStatuses.Select(s => s.StepUuid.ToString());
                using (var context = new awWindowsAgentProviderDbEntities(helper))
                {
                    // Loads existing rows for the given steps for every context, and the in-memory
                    // filters below then match on both step uuid and device. Example: input (step
                    // A, device D1) with stored rows (A,D1) and (A,D2) updates (A,D1) and adds
                    // nothing.
                    var existingEntities = await context.WorkflowStepStatuses.Where(s => stepIds.Contains(s.StepUuid)).ToListAsync().ConfigureAwait(false);
                    // An input item counts as new when no loaded row matches both its step and its
                    // device; the filter is evaluated lazily in the add loop.
                    var toBeAddedEntities = deviceWorkflowStepStatuses.Where(ss => existingEntities.All(s => s.StepUuid != ss.StepUuid.ToString() || s.ContextIdentifier != ss.DeviceUuid.ToString()));

                    foreach (var step in deviceWorkflowStepStatuses.Where(ss => existingEntities.Any(s => s.StepUuid == ss.StepUuid.ToString() && s.ContextIdentifier == ss.DeviceUuid.ToString())))
                    {
                        // Single throws if the table holds two rows for the same step and device.
                        var currentEntity = existingEntities.Single(e => e.StepUuid == step.StepUuid.ToString() && e.ContextIdentifier == step.DeviceUuid.ToString());
                        step.ToWorkflowStepStatusEntity(currentEntity);
                    }

                    // If the input lists the same step and device twice and no row exists yet,
                    // both items are added.
                    foreach (var step in toBeAddedEntities)
                    {
                        var newWorkflowStepEntity = step.ToWorkflowStepStatusEntity(null);
                        context.WorkflowStepStatuses.Add(newWorkflowStepEntity);
                    }

                    // Distinct avoids repeating a workflow id when several steps belong to the
                    // same workflow.
                    var workflowIds = deviceWorkflowStepStatuses.Select(s => s.WorkflowUuid.ToString()).Distinct();

                    // Update the status table time that there is a change in the status.
                    foreach (var workflowStatus in await context.WorkflowStatuses.Where(s => workflowIds.Contains(s.WorkflowUuid)).ToListAsync())
                    {
                        // Because these rows are modified, SaveChanges counts them, and the method
                        // returns true whenever such a row exists even if no step row changed.
                        workflowStatus.LastModifiedOn = DateTime.Now;
                    }

                    return context.SaveChanges() > 0;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Returns the status rows of the given steps for one context, as models, in the order the
        /// store yields them.
        /// </summary>
        public async Task<IReadOnlyList<DeviceWorkflowStep>> GetWorkflowStepsStatusesAsync(IEnumerable<Guid> stepUuids, Guid contextIdentifier)
        {
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(helper))
                {
                    // The stored string StepUuid is turned back into a Guid inside the query so it
                    // can be compared with the Guid list.
                    return (await context.WorkflowStepStatuses
                                         .Where(s => stepUuids.AsQueryable().Contains(new Guid(s.StepUuid)) && s.ContextIdentifier == contextIdentifier.ToString())
                                         .ToListAsync())
                        .Select(s => s.ToDeviceWorkflowStepModel())
                        .ToList();
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Gets the status of a single step by the step identifier and context identifier.
        /// </summary>
        /// <param name="stepUuid">Step identifier.</param>
        /// <param name="contextIdentifier">Context identifier.</param>
        /// <returns>Single step status.</returns>
        public async Task<DeviceWorkflowStep> GetWorkflowStepStatusAsync(Guid stepUuid, Guid contextIdentifier)
        {
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(helper))
                {
                    // Returns null when no row matches, and throws when more than one row matches
                    // the step and context pair.
                    var entity = await context.WorkflowStepStatuses
                                                 .SingleOrDefaultAsync(s => s.StepUuid == stepUuid.ToString() && s.ContextIdentifier == contextIdentifier.ToString());

                    return entity?.ToDeviceWorkflowStepModel();
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Checks if all the steps of given workflow for device is in Completed state.
        /// </summary>
        /// <param name="workflowUuid">workflowUuid.</param>
        /// <param name="contextIdentifier">contextIdentifier i.e deviceUuid or cert number.</param>
        /// <param name="scope">scope.</param>
        /// <returns>True if all steps are complete.</returns>
        public async Task<bool> CheckAllStepsInExecutionCompletedAsync(Guid workflowUuid, Guid contextIdentifier, string scope = null)
        {
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(helper))
                {
                    // The query is only composed here, and the optional scope filter is added to
                    // it before anything runs against the database.
                    var steps = context.WorkflowSteps.Join(context.WorkflowStepStatuses, step => step.Uuid, ws => ws.StepUuid, (step, ws) => new { step, ws })
                    .Where(pair => pair.step.WorkflowUuid == workflowUuid.ToString() && pair.ws.ContextIdentifier == contextIdentifier.ToString())
                    .Select(pair => new { pair.step.Scope, pair.ws.Status });

                    if (scope != null)
                    {
                        steps = steps.Where(step => step.Scope == scope);
                    }

                    // Any runs first, so an empty result gives false instead of the vacuous true
                    // of All, and the two operators send two separate queries. Example: Completed,
                    // Completed, InProgress gives false, and no rows at all also gives false.
                    return steps.Any() && steps.All(s => s.Status == LanvaRen.UEM.WorkflowEngine.WorkflowStepStatus.Completed.ToString());
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Deletes all the statuses for a workflow.
        /// </summary>
        /// <param name="workflowUuid">workflow UUid.</param>
        /// <returns>Result of deleting.</returns>
        public async Task<bool> DeleteFullWorkflowStatusAsync(Guid workflowUuid)
        {
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(helper))
                {
                    // Selects the step status rows of every device for the steps that belong to
                    // this workflow, and RemoveRange loads them and marks them deleted.
                    var stepStatuses = context.WorkflowSteps.Join(context.WorkflowStepStatuses, step => step.Uuid, ws => ws.StepUuid, (step, ws) => new
                                                  {
                                                      step = step, ws = ws
                                                  })
                                                  .Where(pair => pair.step.WorkflowUuid == workflowUuid.ToString())
                                                  .Select(pair => pair.ws);

                    context.WorkflowStepStatuses.RemoveRange(stepStatuses);

                    // Collects the workflow status rows of every device for this workflow.
                    var statusToBeDeleted = context.WorkflowStatuses.Where(s => s.WorkflowUuid == workflowUuid.ToString()).ToList();

                    if (statusToBeDeleted != null)
                    {
                        context.WorkflowStatuses.RemoveRange(statusToBeDeleted);
                    }

                    // Both removals are committed by a single SaveChanges, which returns false
                    // when the workflow had no rows to delete.
                    return context.SaveChanges() > 0;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        public async Task<bool> DeleteAllWorkflowStatusAsync()
        {
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(helper))
                {
                    // Passing the whole DbSet to RemoveRange loads every row into the context
                    // before marking it deleted.
                    var workflowSteps = context.WorkflowStepStatuses;

                    context.WorkflowStepStatuses.RemoveRange(workflowSteps);

                    var workflow = context.WorkflowStatuses;

                    // Step statuses and workflow statuses are both cleared in the same save.
                    context.WorkflowStatuses.RemoveRange(workflow);

                    // Returns true if at least one row of either table was deleted.
                    return context.SaveChanges() > 0;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }
    }
}
#pragma warning restore 1591
#pragma warning restore SA1600 // Elements should be documented
