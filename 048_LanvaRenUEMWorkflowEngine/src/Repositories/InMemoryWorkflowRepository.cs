/*
 * Keeps at most one Workflow per workflow id in a list that doubles as its lock, and returns
 * completed tasks so the async interface is served synchronously. Saving replaces any entry with
 * the same id. The stored objects are the caller's instances, not copies.
 */
namespace LanvaRen.UEM.WorkflowEngine.Repositories
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Diagnostics.CodeAnalysis;
    using LanvaRen.UEM.WorkflowEngine.Interfaces;

    /// <summary>
    /// IWorkflowRepository that saves and loads workflow details from in memory list.
    /// Empty returns are by design with the expectation of pulling from source systems when config is not found.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal class InMemoryWorkflowRepository : IWorkflowRepository
    {
        private readonly List<Workflow> workflows = new List<Workflow>();

        /// <inheritdoc />
        public Task<Workflow> GetWorkflowAsync(Guid workflowUuid)
        {
            lock (this.workflows)
            {
                // Gives null when no workflow with that id is stored.
                return Task.FromResult(this.workflows.FirstOrDefault(x => x.WorkflowUuid == workflowUuid));
            }
        }

        /// <inheritdoc />
        public Task<bool> SaveWorkflowAsync(Workflow workflow)
        {
            lock (this.workflows)
            {
                // Removing before adding keeps a single entry per workflow id.
                var oldWorkflow = this.workflows.FirstOrDefault(x => x.WorkflowUuid == workflow.WorkflowUuid);
                if (oldWorkflow != null)
                {
                    this.workflows.Remove(oldWorkflow);
                }

                this.workflows.Add(workflow);
            }

            // Returns true whether the workflow was new or replaced.
            return Task.FromResult(true);
        }

        /// <inheritdoc />
        public Task<bool> DeleteWorkflowAsync(Guid workflowUuid)
        {
            lock (this.workflows)
            {
                var oldWorkflow = this.workflows.FirstOrDefault(x => x.WorkflowUuid == workflowUuid);
                if (oldWorkflow != null)
                {
                    this.workflows.Remove(oldWorkflow);
                }
            }

            // Returns true even when no workflow had that id.
            return Task.FromResult(true);
        }
    }
}
