/*
 * Maps workflows between the engine's model and stored entities, and reads, saves and deletes
 * them. Each method opens its own storage context from the shared database context and disposes it
 * at the end. A save writes the workflow record and then upserts its steps. A delete first gathers
 * the workflow, its status rows, its steps and their step statuses, and then removes them from the
 * child rows up to the workflow itself. Workflow UUIDs are compared as text, so the Guid argument
 * is turned into a string before each query.
 */
using LanvaRen.UEM.WorkflowEngine;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using Core.Model;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Provider.LiteDB
{
    using Storage.Common;
    using Workflow = LanvaRen.UEM.WorkflowEngine.Workflow;
    /// <summary>
    /// Implements repository for Workflows, which hold the state of a workflow in the system
    /// </summary>
    public class WorkflowRepository : IWorkflowRepository
    {
        /// <summary>
        /// The database context used
        /// </summary>
        private readonly IDbContext dbContext;

        /// <summary>
        /// Constructor for instantiating a workflow repository
        /// </summary>
        /// <param name="dbContext"></param>
        public WorkflowRepository(IDbContext dbContext)
        {
            this.dbContext = dbContext;
        }

        /// <summary>
        /// Gets a workflow based on its UUID
        /// </summary>
        /// <param name="workflowUuid"></param>
        /// <returns></returns>
        public async Task<Workflow> GetWorkflowAsync(Guid workflowUuid)
        {
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                var workflowUuidString = workflowUuid.ToString();
                // With no match FirstOrDefault yields null, and the null-conditional then makes
                // the method return null rather than throw.
                var workflow = (await storageContext.WorkflowRepository.GetManyAsync(w => w.Uuid == workflowUuidString)).FirstOrDefault();
                return workflow?.ToWorkflowModel();
            }
        }

        /// <summary>
        /// Saves a workflow
        /// </summary>
        /// <param name="workflow"></param>
        /// <returns></returns>
        public async Task<bool> SaveWorkflowAsync(Workflow workflow)
        {
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                // Success starts from the workflow upsert and each later write is ANDed in, so the
                // result is true only if every write succeeded; a failed workflow upsert does not
                // stop the steps from being written.
                bool success = await storageContext.WorkflowRepository.UpsertAsync(workflow.ToWorkflowEntity());
                var steps = workflow.Steps.Select(step => step.ToWorkflowStepEntity()).ToList();
                // Any non-negative count from the step upsert counts as success, so a count of 0
                // still passes.
                success &= await storageContext.WorkflowStepRepository.UpsertManyAsync(steps) >= 0;
                return success;
            }
        }
        
        /// <summary>
        /// Deletes a workflow and all steps associated
        /// </summary>
        /// <param name="workflowUuid"></param>
        /// <returns></returns>
        public async Task<bool> DeleteWorkflowAsync(Guid workflowUuid)
        {
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                var workflowUuidString = workflowUuid.ToString();
                var workflows = (await storageContext.WorkflowRepository.GetManyAsync(wf => wf.Uuid == workflowUuidString)).ToList();
                var workflowStatus = (await storageContext.WorkflowStatusRepository.GetManyAsync(status => status.WorkflowUuid == workflowUuidString)).ToList();

                var steps = (await storageContext.WorkflowStepRepository.GetManyAsync(step => step.WorkflowUuid == workflowUuidString)).ToList();
                // The hash set gives quick membership checks for the step-status query, which
                // finds only the statuses of steps belonging to this workflow.
                var stepUuids = steps.Select(s => s.Uuid).ToHashSet();
                var stepStatuses = (await storageContext.WorkflowStepStatusRepository.GetManyAsync(status => stepUuids.Contains(status.StepUuid))).ToList();

                // Deletion runs in the order step statuses, steps, workflow status and then
                // workflow records, so child rows go before the records they refer to; each Any()
                // guard skips the store call when its list is empty.
                bool success = true;

                // delete all step statuses
                if (stepStatuses.Any())
                {
                    success &= (await storageContext.WorkflowStepStatusRepository.DeleteManyAsync(stepStatuses.Select(s => s.StepUuid).ToList())) >= 0;
                }

                // delete all steps
                if (steps.Any())
                {
                    success &= (await storageContext.WorkflowStepRepository.DeleteManyAsync(steps)) >= 0;
                }

                // delete workflow status
                if (workflowStatus.Any()) {
                    success &= (await storageContext.WorkflowStatusRepository.DeleteManyAsync(workflowStatus)) >= 0;
                }

                if (workflows.Any())
                {
                    foreach (var wf in workflows)
                    {
                        // Records are deleted one at a time with every result ANDed in, so one
                        // failing delete makes the call return false while the rest still run.
                        success &= (await storageContext.WorkflowRepository.DeleteAsync(wf)) >= 0;
                    }
                }
                return success;
            }
        }
    }
}
