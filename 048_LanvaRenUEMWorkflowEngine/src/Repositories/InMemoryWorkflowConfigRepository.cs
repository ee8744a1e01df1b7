/*
 * Holds workflow configs in a list that also serves as the lock for every method, and stores the
 * caller's own instances rather than copies. A save matches entries on workflow id and config
 * bundle id together, but loads and deletes match on workflow id alone. A lookup that finds
 * nothing returns null or an empty list.
 */
namespace LanvaRen.UEM.WorkflowEngine.Repositories
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Diagnostics.CodeAnalysis;
    using LanvaRen.UEM.WorkflowEngine.Entity;
    using LanvaRen.UEM.WorkflowEngine.Interfaces;

    /// <summary>
    /// IWorfklowRepository that saves and loads workflow details from in memory list.
    /// Empty returns are by design with the expectation of pulling from source systems when config is not found.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class InMemoryWorkflowConfigRepository : IWorfklowConfigRepository
    {
        /// <summary>
        /// Entries with the same WorkflowUuid but different ConfigBundleId live side by side here.
        /// </summary>
        private readonly List<WorkflowConfig> list = new List<WorkflowConfig>();

        /// <inheritdoc />
        public bool DeleteWorkflowConfig(Guid workflowUuid)
        {
            lock (this.list)
            {
                // Removes every bundle for this workflow and returns true even when nothing
                // matched.
                this.list.RemoveAll(x => x.WorkflowUuid == workflowUuid);
                return true;
            }
        }

        public IEnumerable<WorkflowConfig> LoadAllConfig(TriggerType triggerType = TriggerType.None)
        {
            lock (this.list)
            {
                if (triggerType == TriggerType.None)
                {
                    // Returns a new list so callers can enumerate it after the lock is released;
                    // the config objects in it are still shared.
                    return this.list.ToList();
                }

                // TriggerType.None means no filter; otherwise a config is kept if at least one of
                // its triggers has the given type.
                return this.list.Where(x => x.Triggers.Any(t => t.TriggerType == triggerType)).ToList();
            }
        }

        /// <inheritdoc />
        public WorkflowConfig LoadWorkflowConfig(Guid workflowUuid)
        {
            lock (this.list)
            {
                // When several bundles exist for one workflow, this returns the earliest one still
                // in the list.
                return this.list.FirstOrDefault(x => x.WorkflowUuid == workflowUuid);
            }
        }

        /// <inheritdoc />
        public bool SaveWorkflowConfig(WorkflowConfig workflowConfig)
        {
            lock (this.list)
            {
                // A matching entry is removed and the new one is appended at the end, so a resaved
                // config moves behind the others.
                var existingConfig = this.list.FirstOrDefault(x =>
                    x.WorkflowUuid == workflowConfig.WorkflowUuid &&
                    x.ConfigBundleId == workflowConfig.ConfigBundleId);
                if (existingConfig != null)
                {
                    this.list.Remove(existingConfig);
                }

                this.list.Add(workflowConfig);
                return true;
            }
        }
    }
}
