/*
 * Stores workflow trigger schedule records in LiteDB through the generic async repository. It
 * replaces the bulk delete so every stored schedule that the given collection contains is removed
 * and the count is returned.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Model;
using LiteDB.Async;
using Storage.LiteDB.Repositories;

namespace EvviNo.Hub.Storage.LiteDB.Repositories.Workflow
{
    public class WorkflowTriggerScheduleRepository
        : GenericRepositoryAsync<WorkflowTriggerSchedulerModel>, IWorkflowTriggerScheduleRepository
    {
        public WorkflowTriggerScheduleRepository(ILiteDatabaseAsync db) : base(db)
        {
        }

        public override Task<int> DeleteManyAsync(ICollection<WorkflowTriggerSchedulerModel> collection)
        {
            return DbSet.DeleteManyAsync(e => collection.Contains(e));
        }
    }
}
