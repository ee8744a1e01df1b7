/*
 * Stores and loads workflow configuration as two linked record kinds: one map entry per workflow
 * that ties its UUID to a config bundle UUID, and triggers keyed by that bundle UUID. Each async
 * method opens its own async storage context from the injected IDbContext and disposes it before
 * returning, and each synchronous method blocks on its async counterpart. Loading joins map
 * entries to triggers in memory, saving replaces a workflow's triggers by deleting the old ones
 * and inserting the new, and deleting removes triggers before the map entry. Write results are
 * combined with the non-short-circuiting &, so later writes still run after an earlier one reports
 * failure.
 */
using LanvaRen.UEM.WorkflowEngine.Entity;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using Core.Model;
using Microsoft.Extensions.Logging;
using Storage.Common;
using Storage.Contexts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvviNo.Hub.Logging;

namespace Provider.LiteDB
{
    /// <summary>
    /// Implementation of the workflow config repository for accessing workflow config from LiteDB.
    /// </summary>
    public class WorkflowConfigStoreProvider : IWorfklowConfigRepositoryAsync, IWorfklowConfigRepository
    {
        /// <summary>
        /// Source of storage contexts; no context is kept between calls, so each public method
        /// works against a fresh one.
        /// </summary>
        private readonly IDbContext dbContext;

        public WorkflowConfigStoreProvider(IDbContext dbContext)
        {
            this.dbContext = dbContext;
        }

        /// <summary>
        /// Load all workflow config with/without a filter.
        /// </summary>
        /// <param name="triggerType">Type of the trigger.</param>
        /// <returns>List of WorkflowConfig.</returns>
        public IEnumerable<WorkflowConfig> LoadAllConfig(TriggerType triggerType = TriggerType.None)
        {
            // ConfigureAwait(false) keeps the awaited continuations off the caller's
            // synchronization context, so blocking here does not wait on a context this thread is
            // holding.
            return LoadAllConfigAsync(triggerType).ConfigureAwait(false).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Load all workflow config with/without a filter.
        /// </summary>
        /// <param name="triggerType">Type of the trigger.</param>
        /// <returns>List of WorkflowConfig.</returns>
        public async Task<IEnumerable<WorkflowConfig>> LoadAllConfigAsync(TriggerType triggerType = TriggerType.None)
        {
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                var workflowConfigs = new List<WorkflowConfig>();

                // All triggers are read once and filtered per map entry in memory, so a load costs
                // two reads however many workflows exist.
                var triggers = (await storageContext.WorkflowTriggerRepository.GetAllAsync()).ToList();

                foreach (var config in (await storageContext.WorkflowConfigMapRepository.GetAllAsync()).ToList())
                {
                    var workflowConfig = new WorkflowConfig();
                    // Bundle ids are compared as strings, and trigger types are compared by enum
                    // name; TriggerType.None switches the type filter off. Map entries are never
                    // skipped, so a workflow whose triggers all fail the filter is still returned.
                    var triggerList = triggers.Where(x => x.ConfigBundleId == config.ConfigBundleUuid &&
                        (x.TriggerType == triggerType.ToString() || triggerType == TriggerType.None)).ToList();
                    workflowConfig.Triggers = triggerList.ToWorkflowTrigger();
                    // Guid.Parse throws on a malformed stored UUID, which ends the whole load
                    // rather than skipping that entry.
                    workflowConfig.ConfigBundleId = Guid.Parse(config.ConfigBundleUuid);
                    workflowConfig.WorkflowUuid = Guid.Parse(config.WorkflowUuid);
                    workflowConfigs.Add(workflowConfig);
                }

                return workflowConfigs;
            }
        }

        /// <summary>
        /// Load workflow config for a particular workflow.
        /// </summary>
        /// <param name="workflowUuid">Uuid of the workflow.</param>
        /// <returns>WorkflowConfig.</returns>
        public WorkflowConfig LoadWorkflowConfig(Guid workflowUuid)
        {
            return LoadWorkflowConfigAsync(workflowUuid).ConfigureAwait(false).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Load workflow config for a particular workflow.
        /// </summary>
        /// <param name="workflowUuid">Uuid of the workflow.</param>
        /// <returns>WorkflowConfig.</returns>
        public async Task<WorkflowConfig> LoadWorkflowConfigAsync(Guid workflowUuid)
        {
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                string workflowUuidString = workflowUuid.ToString();
                // Guid.ToString() gives the lowercase hyphenated form, so stored UUID strings must
                // use that exact form to match. If several entries match, only the first is used.
                var resultsFromDb = (await storageContext.WorkflowConfigMapRepository.GetManyAsync(x => x.WorkflowUuid == workflowUuidString)).FirstOrDefault();
                // An entry with no bundle UUID is treated the same as a missing entry.
                if (resultsFromDb != null && resultsFromDb.ConfigBundleUuid != null)
                {
                    var triggers = await storageContext.WorkflowTriggerRepository.GetManyAsync(x => x.ConfigBundleId == resultsFromDb.ConfigBundleUuid);

                    return new WorkflowConfig()
                    {
                        ConfigBundleId = Guid.Parse(resultsFromDb.ConfigBundleUuid),
                        WorkflowUuid = workflowUuid,
                        Triggers = triggers.ToWorkflowTrigger(),
                    };
                }

                // Callers get null, not an exception, when no config exists for the workflow.
                return null;
            }
        }

        /// <summary>
        /// Save workflow config to the config store.
        /// </summary>
        /// <param name="workflowConfig">The workflow configuration.</param>
        /// <returns>true on successs; otherwise, false.</returns>
        public bool SaveWorkflowConfig(WorkflowConfig workflowConfig)
        {
            return SaveWorkflowConfigAsync(workflowConfig).ConfigureAwait(false).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Save workflow config to the config store.
        /// </summary>
        /// <param name="workflowConfig">The workflow configuration.</param>
        /// <returns>true on successs; otherwise, false.</returns>
        public async Task<bool> SaveWorkflowConfigAsync(WorkflowConfig workflowConfig)
        {
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                string workflowUuidString = workflowConfig.WorkflowUuid.ToString();
                var resultsFromDb = (await storageContext.WorkflowConfigMapRepository.GetManyAsync(x => x.WorkflowUuid == workflowUuidString)).FirstOrDefault();
                // Starts true and is ANDed with each write result, so one failed write makes the
                // whole save report false.
                bool status = true;

                if (resultsFromDb != null)
                {
                    // Old triggers are looked up by the stored bundle UUID before it is changed
                    // below; updating the entry first would leave triggers under the old bundle
                    // unreachable.
                    var workflowTriggersFromDb = (await storageContext.WorkflowTriggerRepository.GetManyAsync(x => x.ConfigBundleId == resultsFromDb.ConfigBundleUuid)).ToList();
                    if (workflowTriggersFromDb.Any())
                    {
                        // A delete count of zero still counts as success.
                        status = status & (await storageContext.WorkflowTriggerRepository.DeleteManyAsync(workflowTriggersFromDb) >= 0);
                    }

                    // The map entry is rewritten only when the bundle changes. Guid.Parse throws
                    // if the stored bundle UUID is null or malformed.
                    if (Guid.Parse(resultsFromDb.ConfigBundleUuid) != workflowConfig.ConfigBundleId)
                    {
                        resultsFromDb.ConfigBundleUuid = workflowConfig.ConfigBundleId.ToString();
                        status = status & await storageContext.WorkflowConfigMapRepository.UpdateAsync(resultsFromDb);
                    }
                }
                else
                {
                    // No entry exists yet, so one is built from the incoming config and inserted.
                    resultsFromDb = workflowConfig.ToConfigMapEntry();
                    status = status & await storageContext.WorkflowConfigMapRepository.InsertAsync(resultsFromDb);
                }

                // Runs in both branches. When the config has no triggers, the insert is skipped
                // and the workflow is left with none, because any old ones were already deleted.
                var triggersToInsert = workflowConfig.ToTriggers().ToList();
                if (triggersToInsert.Any())
                {
                    // Unlike the delete, an insert counts as success only if at least one row was
                    // written.
                    status = status & (await storageContext.WorkflowTriggerRepository.InsertManyAsync(triggersToInsert) > 0);
                }

                return status;
            }
        }

        /// <summary>
        /// Save a list of workflow config to the config store.
        /// </summary>
        /// <param name="workflowConfigs">List of workflow configuration.</param>
        /// <returns>true on success; otherwise, false.</returns>
        public async Task<bool> SaveAllWorkflowConfigAsync(IList<WorkflowConfig> workflowConfigs)
        {
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                var workflowConfigMapModels = (await storageContext.WorkflowConfigMapRepository.GetAllAsync()).ToList();
                // A config counts as missing when no stored entry has its UUID string. Entries
                // that already exist are left as they are even if their bundle differs, and two
                // input configs sharing a UUID both pass this check.
                var missingWorkflowConfigs = workflowConfigs.Where(workflowConfig => workflowConfigMapModels.All(workflowConfigMapModel => workflowConfigMapModel.WorkflowUuid != workflowConfig.WorkflowUuid.ToString())).ToList();
                // An empty input list or a store that already holds every workflow returns true
                // without writing.
                if (missingWorkflowConfigs.Count == 0)
                {
                    return true;
                }

                Log.Logger.LogInformation("Adding missing workflow with UUID {UUID}", string.Join(",", missingWorkflowConfigs.ConvertAll(workflowConfig => workflowConfig.WorkflowUuid.ToString())));
                var missingConfigMapEntry = missingWorkflowConfigs.ToConfigMapEntry();
                // Only map entries are written here; no triggers are inserted for the added
                // workflows.
                return await storageContext.WorkflowConfigMapRepository.InsertManyAsync(missingConfigMapEntry) > 0;
            }
        }

        /// <summary>
        /// Delete config for particular workflow.
        /// </summary>
        /// <param name="workflowUuid">Uuid of the workflow.</param>
        /// <returns>true on success; otherwise; false.</returns>
        public bool DeleteWorkflowConfig(Guid workflowUuid)
        {
            return DeleteWorkflowConfigAsync(workflowUuid).ConfigureAwait(false).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Delete config for particular workflow.
        /// </summary>
        /// <param name="workflowUuid">Uuid of the workflow.</param>
        /// <returns>true on success; otherwise; false.</returns>
        public async Task<bool> DeleteWorkflowConfigAsync(Guid workflowUuid)
        {
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                string workflowUuidString = workflowUuid.ToString();
                // Lookup matches the string form of the UUID, as in the load and save paths.
                var resultsFromDb = (await storageContext.WorkflowConfigMapRepository.GetManyAsync(x => x.WorkflowUuid == workflowUuidString)).FirstOrDefault();
                bool status = true;

                // A workflow with no config is logged below and still reports true.
                if (resultsFromDb != null)
                {
                    // Triggers are removed first because the map entry holds the bundle UUID that
                    // finds them.
                    var workflowTriggersFromDb = (await storageContext.WorkflowTriggerRepository.GetManyAsync(x => x.ConfigBundleId == resultsFromDb.ConfigBundleUuid)).ToList();
                    if (workflowTriggersFromDb.Any())
                    {
                        status = status & (await storageContext.WorkflowTriggerRepository.DeleteManyAsync(workflowTriggersFromDb) >= 0);
                    }

                    // The map entry is deleted even if the trigger delete reported failure; a
                    // count of zero is treated as success.
                    status = status & (await storageContext.WorkflowConfigMapRepository.DeleteAsync(resultsFromDb) >= 0);
                }
                else
                {
                    Log.Logger.LogWarning("Config for workflow {workflowUuid} not found", workflowUuid);
                }

                return status;
            }
        }
    }
}
