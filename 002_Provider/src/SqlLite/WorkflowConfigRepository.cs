/*
 * Stores which config bundle each workflow uses, and that bundle's triggers, in two tables linked
 * by the bundle uuid as text. Every data method except DeleleteAll holds
 * Helper.AgentDatabaseSemaphore around a fresh awWindowsAgentProviderDbEntities and releases it in
 * finally. DeleleteAll only lists workflows and then calls DeleteWorkflowConfig, which takes the
 * lock once per workflow. SaveWorkflowConfig replaces a workflow's triggers wholesale, and the
 * load methods rebuild WorkflowConfig objects by parsing stored uuids with Guid.Parse, which
 * throws on text that is not a Guid.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using LanvaRen.UEM.WorkflowEngine.Entity;
using VELVEREN.Win32.Utilities.GenericHelper;
using Microsoft.Extensions.Logging;
using Provider.Helpers;
using Helper = Provider.Helpers.Helper;
using EvviNo.Hub.Logging;

namespace Provider.SqlLite
{
    public class WorkflowConfigRepository
    {
        private readonly IHelper helper;
        private readonly ILogger<WorkflowConfigRepository> logger;

        /// <summary>
        /// Falls back to a logger from the shared Log factory.
        /// </summary>
        public WorkflowConfigRepository(IHelper helper) : this(helper, Log.CreateLogger<WorkflowConfigRepository>())
        {
        }

        public WorkflowConfigRepository(IHelper helper, ILogger<WorkflowConfigRepository> logger)
        {
            this.helper = helper;
            this.logger = logger;
        }
        
        /// <summary>
        /// The default trigger type, value 0, acts as "any" and returns every trigger for a bundle;
        /// any other value keeps only triggers whose TriggerType text equals its enum name.
        /// </summary>
        public IEnumerable<WorkflowConfig> LoadAllConfig(TriggerType triggerType = default(TriggerType))
        {
            var results = new List<WorkflowConfig>();
            
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    // One WorkflowConfig is produced per map row, with a separate trigger query
                    // for each row; a bundle with no matching triggers still yields a config.
                    foreach (var config in context.WorkflowConfigMaps)
                    {
                        var workflowConfig = new WorkflowConfig();
                        workflowConfig.Triggers = context.WorkflowTriggers
                            .Where(x => x.ConfigBundleId == config.ConfigBundleUuid && (x.TriggerType == triggerType.ToString() || (int)triggerType == 0)).ToList().ToWorkflowTrigger();
                        workflowConfig.ConfigBundleId = Guid.Parse(config.ConfigBundleUuid);
                        workflowConfig.WorkflowUuid = Guid.Parse(config.WorkflowUuid);
                        
                        results.Add(workflowConfig);
                    }
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
            
            // Returned after the lock is released; the list is fully built, so no query stays tied
            // to the disposed context.
            return results;
        }
        
        public WorkflowConfig LoadWorkflowConfig(Guid workflowUuid)
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    var resultsFromDb = context.WorkflowConfigMaps.FirstOrDefault(x => x.WorkflowUuid == workflowUuid.ToString());
                    // Null when the workflow has no map row or the row has no bundle uuid.
                    if (resultsFromDb != null && resultsFromDb.ConfigBundleUuid != null)
                    {
                        var triggers = context.WorkflowTriggers
                            .Where(x => (x.ConfigBundleId == resultsFromDb.ConfigBundleUuid)).ToList().ToWorkflowTrigger();
                        var newConfig = new WorkflowConfig()
                        {
                            ConfigBundleId = Guid.Parse(resultsFromDb.ConfigBundleUuid),
                            WorkflowUuid = workflowUuid,
                            Triggers = triggers
                        };
                        return newConfig;
                    }

                    return null;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        public bool SaveWorkflowConfig(WorkflowConfig workflowConfig)
        {
            Helper.AgentDatabaseSemaphore.Wait();

            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    var resultsFromDb = context.WorkflowConfigMaps.FirstOrDefault(x => x.WorkflowUuid == workflowConfig.WorkflowUuid.ToString());
                    if (resultsFromDb != null)
                    {
                        // Every trigger under the currently stored bundle is removed, so the
                        // triggers added below replace them rather than merge with them.
                        var triggers =
                           context.WorkflowTriggers.Where(x => (x.ConfigBundleId == resultsFromDb.ConfigBundleUuid)); 
                        if (triggers.Count() > 0)
                        {
                            context.WorkflowTriggers.RemoveRange(triggers);
                        }
                        // The map row is marked modified only when the bundle id actually changes;
                        // otherwise only the trigger table changes.
                        if (Guid.Parse(resultsFromDb.ConfigBundleUuid) != workflowConfig.ConfigBundleId)
                        {
                            resultsFromDb.ConfigBundleUuid = workflowConfig.ConfigBundleId.ToString();
                            context.Entry(resultsFromDb).State = EntityState.Modified;
                        }
                    }
                    else
                    {
                        context.WorkflowConfigMaps.Add(workflowConfig.ToConfigMapEntry());
                    }
                    // Runs for both new and existing workflows, so the stored triggers end up
                    // matching workflowConfig. For example, a stored workflow with three triggers
                    // that is saved with two ends with those two.
                    context.WorkflowTriggers.AddRange(workflowConfig.ToTriggers());
                    // Removals, the map change and insertions are written in one SaveChanges call.
                    return context.SaveChanges() > 0;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }
        
        public bool DeleteWorkflowConfig(Guid workflowUuid)
        {
            Helper.AgentDatabaseSemaphore.Wait();
            
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    var resultsFromDb = context.WorkflowConfigMaps.FirstOrDefault(x => x.WorkflowUuid == workflowUuid.ToString());
                    if (resultsFromDb != null)
                    {
                        var triggers =
                            context.WorkflowTriggers.Where(x => (x.ConfigBundleId == resultsFromDb.ConfigBundleUuid));
                        if (triggers.Count() > 0)
                        {
                            context.WorkflowTriggers.RemoveRange(triggers);
                        }
                        // The map row goes together with its triggers, so no trigger is left for
                        // the removed bundle.
                        context.WorkflowConfigMaps.Remove(resultsFromDb);
                    }
                    else
                    {
                        this.logger.LogWarning("Config for workflow {workflowUuid} not found",workflowUuid);
                    }

                    // False when the workflow was not found, since nothing changed.
                    return context.SaveChanges() > 0;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }
        
        public void DeleleteAll()
        {
            using (var context = new awWindowsAgentProviderDbEntities(this.helper))
            {
                // ToList reads every map row before the loop, so each deletion runs in its own
                // context after this read is done; this outer context takes no lock.
                foreach (var x in context.WorkflowConfigMaps.ToList())
                {
                    DeleteWorkflowConfig(Guid.Parse(x.WorkflowUuid));
                }
            }
        }
    }
}
