/*
 * Stores and loads trigger schedule records keyed by WorkflowTriggerId, and each call opens and
 * disposes its own storage context. SaveAsync acts as an upsert, so callers need not check whether
 * a record already exists.
 */
using System.Linq;
using System.Threading.Tasks;
using Core.Model;
using Core.Provider;
using System.Collections.Generic;

namespace Provider.LiteDB
{
    public class WorkflowTriggerSchedulerProvider : IWorkflowTriggerSchedulerProvider
    {
        private readonly IDbContext dbContext;

        public WorkflowTriggerSchedulerProvider
        (
            IDbContext dbContext
        )
        {
            this.dbContext = dbContext;
        }

        /// <summary>
        /// ToList runs the query before the using block disposes the context, so callers enumerate
        /// an in-memory list.
        /// </summary>
        public async Task<IEnumerable<WorkflowTriggerSchedulerModel>> LoadAllAsync()
        {
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                var triggers = (await storageContext.WorkflowTriggerScheduleRepository.GetAllAsync()).ToList();

                return triggers;
            }
        }

        /// <summary>
        /// Returns the first record with the given trigger id, or null when none matches.
        /// </summary>
        public async Task<WorkflowTriggerSchedulerModel> LoadAsync(long workflowTriggerId)
        {
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                var triggers = await storageContext.WorkflowTriggerScheduleRepository.GetManyAsync(
                    x => x.WorkflowTriggerId == workflowTriggerId);

                WorkflowTriggerSchedulerModel triggerSchedulerModel = triggers.FirstOrDefault();

                return triggerSchedulerModel;
            }
        }

        /// <summary>
        /// When a record with the same trigger id exists, only its LastTriggerTime is copied from
        /// the model and updated, and the model's other fields are ignored. Otherwise the whole
        /// model is inserted. The return value is the repository's update or insert result.
        /// </summary>
        public async Task<bool> SaveAsync(WorkflowTriggerSchedulerModel model)
        {
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                var trigger = (await storageContext.WorkflowTriggerScheduleRepository.GetManyAsync(
                    x => x.WorkflowTriggerId == model.WorkflowTriggerId)).FirstOrDefault();

                if (trigger != null)
                {
                    trigger.LastTriggerTime = model.LastTriggerTime;

                    var query = await storageContext.WorkflowTriggerScheduleRepository.UpdateAsync(trigger);

                    return query;
                }
                else
                {
                    var query = await storageContext.WorkflowTriggerScheduleRepository.InsertAsync(model);

                    return query;
                }
            }
        }
    }
}
