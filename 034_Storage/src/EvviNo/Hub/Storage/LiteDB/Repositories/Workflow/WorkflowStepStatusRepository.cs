/*
 * Stores workflow step status records in LiteDB. Deletes work by step: a single entity clears its
 * step's statuses, a collection removes the listed entities, and a uuid list clears several steps.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Model;
using LiteDB.Async;
using Storage.LiteDB.Repositories;

namespace EvviNo.Hub.Storage.LiteDB.Repositories.Workflow
{
    public class WorkflowStepStatusRepository
        : GenericRepositoryAsync<WorkflowStepStatusModel>, IWorkflowStepStatusRepository
    {
        public WorkflowStepStatusRepository(ILiteDatabaseAsync db) : base(db)
        {
        }

        public override Task<int> DeleteAsync(WorkflowStepStatusModel entity)
        {
            // Matches on StepUuid, so every status sharing the entity's step is removed, not only
            // this one.
            return DbSet.DeleteManyAsync(e => e.StepUuid.Equals(entity.StepUuid));
        }

        public override Task<int> DeleteManyAsync(ICollection<WorkflowStepStatusModel> collection)
        {
            return DbSet.DeleteManyAsync(e => collection.Contains(e));
        }

        public Task<int> DeleteManyAsync(ICollection<string> uuids)
        {
            // For uuids {s1, s2}, all statuses of both steps go, and the total is returned.
            return DbSet.DeleteManyAsync(e => uuids.Contains(e.StepUuid));
        }
    }
}
