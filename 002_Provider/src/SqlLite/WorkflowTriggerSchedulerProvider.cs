/*
 * Reads and writes workflow trigger scheduler rows through a new database context for each call.
 * Every method takes the shared static semaphore before opening the context and releases it in
 * finally, so these calls, and any other code waiting on that semaphore, reach the agent database
 * one at a time. Save updates only LastTriggerTime on a row found by WorkflowTriggerId, or inserts
 * the whole model when none exists.
 */
using System.Collections.Generic;
using System.Globalization;
using VELVEREN.Win32.Utilities.GenericHelper;
using Core.Model;
using Provider.Helpers;
using Helper = Provider.Helpers.Helper;
using System.Linq;

namespace Provider.SqlLite
{
    public class WorkflowTriggerSchedulerProvider
    {
        private readonly IHelper helper;
        public WorkflowTriggerSchedulerProvider(IHelper helper)
        {
            this.helper = helper;
        }

        public WorkflowTriggerSchedulerModel Load(long workflowTriggerId)
        {
            // Wait sits outside try, so a failed wait never triggers a Release without a matching
            // acquire.
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var database = new awWindowsAgentProviderDbEntities(helper))
                {
                    var model = database.WorkflowTriggerSchedulers.FirstOrDefault(x => x.WorkflowTriggerId == workflowTriggerId);
                    // Yields null when no row has this trigger id.
                    return model?.ToTriggerSchedulerModel();
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        public IEnumerable<WorkflowTriggerSchedulerModel> LoadAll()
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var database = new awWindowsAgentProviderDbEntities(helper))
                {
                    // ToList runs the query before the using block disposes the context.
                    return database.WorkflowTriggerSchedulers.ToList().ToTriggerSchedulerModel();
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        public bool Save(WorkflowTriggerSchedulerModel model)
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var database = new awWindowsAgentProviderDbEntities(helper))
                {
                    var existingRecord = database.WorkflowTriggerSchedulers.FirstOrDefault(x => x.WorkflowTriggerId == model.WorkflowTriggerId);
                    if (existingRecord != null)
                    {
                        // The "o" round-trip format with invariant culture gives a
                        // culture-independent, ISO 8601 text timestamp.
                        existingRecord.LastTriggerTime = model.LastTriggerTime.ToString("o", CultureInfo.InvariantCulture);
                        database.Entry(existingRecord).State = System.Data.Entity.EntityState.Modified;
                    }
                    else
                        database.WorkflowTriggerSchedulers.Add(model.ToTriggerScheduler());

                    // SaveChanges returns how many entries were written, so false means nothing
                    // changed.
                    return database.SaveChanges() > 0;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }
    }
}
