/*
 * Reads, saves and deletes workflow records in the local database, converting between entity rows
 * and the workflow-engine Workflow model with ToWorkflowModel and ToWorkflowEntity. Every public
 * method first acquires the shared AgentDatabaseSemaphore and releases it in a finally block, so
 * these calls run one at a time with any other code that waits on the same semaphore. Each call
 * opens its own short-lived awWindowsAgentProviderDbEntities context, so no tracked entities carry
 * over between calls. Deletes queue dependent step statuses, steps and workflow statuses alongside
 * the workflows and commit them in one SaveChanges.
 */
using LanvaRen.UEM.WorkflowEngine;
using VELVEREN.Win32.Utilities.GenericHelper;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using EvviNo.Hub.Logging;
using static Provider.Helpers.Helper;
using static Provider.Helpers.SqliteDbEntityExtensions;

namespace Provider.SqlLite
{
    public class WorkflowRepository
    {
        /// <summary>
        /// Passed to every context constructor; this class keeps no other state.
        /// </summary>
        private readonly IHelper helper;

        public WorkflowRepository(IHelper helper)
        {
            this.helper = helper;
        }

        /// <summary>
        /// Get Workflow by workflow UUID
        /// </summary>
        /// <param name="workflowUuid">The selected workflow UUID.</param>
        /// <returns>Workflow</returns>
        public async Task<LanvaRen.UEM.WorkflowEngine.Workflow> GetWorkflowAsync(Guid workflowUuid)
        {
            // The release sits in finally, so an exception from the query still frees the
            // semaphore; otherwise later callers would wait forever.
            await AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);

            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    // Uuid is stored as text, so the Guid is compared through ToString, which
                    // gives the hyphenated lowercase form. Include loads the steps in the same
                    // query. SingleOrDefaultAsync yields null when no row matches, and the method
                    // then returns null.
                    var workflow = await context.Workflows.Where(w => w.Uuid == workflowUuid.ToString()).Include(s => s.WorkflowSteps).SingleOrDefaultAsync();

                    return workflow?.ToWorkflowModel();
                }
            }
            finally
            {
                AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// This method gets all workflows stored in the database.
        /// </summary>
        /// <returns>Collection of all workflows</returns>
        public IList<LanvaRen.UEM.WorkflowEngine.Workflow> GetWorkflows()
        {
            // Synchronous Wait blocks the calling thread until the semaphore is free, unlike the
            // async methods.
            AgentDatabaseSemaphore.Wait();

            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    try
                    {
                        var workflows = new List<LanvaRen.UEM.WorkflowEngine.Workflow>();

                        foreach (var workflowEntity in context.Workflows.ToList())
                        {
                            workflows.Add(workflowEntity.ToWorkflowModel());
                        }

                        return workflows;
                    }
                    catch (Exception e)
                    {
                        // Logs and rethrows with the original stack; the outer finally still
                        // releases the semaphore.
                        Log.Logger.LogError(e, "Exception getting workflows.");

                        throw;
                    }
                }
            }
            finally
            {
                AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// This method saves the workflow to the database.
        /// </summary>
        /// <param name="workflow">The workflow to save to the database.</param>
        /// <returns>If the save was successful or not.</returns>
        public async Task<bool> SaveWorkflowAsync(LanvaRen.UEM.WorkflowEngine.Workflow workflow)
        {
            await AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);

            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    context.Workflows.Add(workflow.ToWorkflowEntity());

                    // True when at least one row was written; SaveChanges exceptions propagate to
                    // the caller after the semaphore is released.
                    return context.SaveChanges() > 0;
                }
            }
            finally
            {
                AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// This method deletes the workflow and children from the database.
        /// </summary>
        /// <param name="workflowUuid">The UUID of the workflow to delete</param>
        /// <returns>If the delete was successful or not.</returns>
        public async Task<bool> DeleteWorkflowAsync(Guid workflowUuid)
        {
            await AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);

            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    // Both queries are deferred and run only when RemoveRange enumerates them.
                    // stepStatuses keeps only statuses whose StepUuid matches a step belonging to
                    // this workflow.
                    var steps = context.WorkflowSteps.Where(step => step.WorkflowUuid == workflowUuid.ToString());
                    var stepStatuses = context.WorkflowStepStatuses.Where(status => steps.Where(step => step.Uuid == status.StepUuid).Count() > 0);

                    context.WorkflowStepStatuses.RemoveRange(stepStatuses);
                    context.WorkflowSteps.RemoveRange(steps);

                    // Workflow-level statuses are matched directly by WorkflowUuid rather than
                    // through steps.
                    var statuses = context.WorkflowStatuses.Where(status => status.WorkflowUuid == workflowUuid.ToString());

                    context.WorkflowStatuses.RemoveRange(statuses);

                    var workflow = context.Workflows.SingleOrDefault(w => w.Uuid == workflowUuid.ToString());
                    // A missing workflow is tolerated, so orphaned steps or statuses can still be
                    // removed.
                    if (workflow != null)
                    {
                        context.Workflows.Remove(workflow);
                    }

                    // All queued removals are committed together. For example, an unknown UUID
                    // matches nothing and returns false.
                    return context.SaveChanges() > 0;
                }
            }
            finally
            {
                AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Removes all workflow
        /// </summary>
        /// <returns>Task whether operation was successful or not</returns>
        public async Task<bool> DeleteAllWorkflowAsync()
        {
            await AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);

            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    var steps = context.WorkflowSteps;
                    // Only step statuses whose StepUuid matches an existing step are queued;
                    // statuses pointing at no step stay in the table.
                    var stepStatuses = context.WorkflowStepStatuses.Where(status => steps.Where(step => step.Uuid == status.StepUuid).Count() > 0);
                    var statuses = context.WorkflowStatuses;
                    var workflows = context.Workflows;

                    context.WorkflowStepStatuses.RemoveRange(stepStatuses);
                    context.WorkflowSteps.RemoveRange(steps);
                    context.WorkflowStatuses.RemoveRange(statuses);
                    context.Workflows.RemoveRange(workflows);

                    // Returns false when every table was already empty, since no rows were
                    // deleted.
                    return context.SaveChanges() > 0;
                }
            }
            finally
            {
                AgentDatabaseSemaphore.Release();
            }
        }
    }
}
