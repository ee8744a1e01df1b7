/*
 * Stores workflow status records in LiteDB. A single delete removes all statuses of that entity's
 * workflow, and a bulk delete removes the listed entities.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Model;
using LiteDB.Async;
using Storage.LiteDB.Repositories;

namespace EvviNo.Hub.Storage.LiteDB.Repositories.Workflow
{
    public class WorkflowStatusRepository
        : GenericRepositoryAsync<WorkflowStatusModel>, IWorkflowStatusRepository
    {
        public WorkflowStatusRepository(ILiteDatabaseAsync db) : base(db)
        {
        }

        public override Task<int> DeleteAsync(WorkflowStatusModel entity)
        {
            // Matches on WorkflowUuid, so passing one status removes every status stored for that
            // workflow and returns their count.
            return DbSet.DeleteManyAsync(e => e.WorkflowUuid.Equals(entity.WorkflowUuid));
        }

        public override Task<int> DeleteManyAsync(ICollection<WorkflowStatusModel> collection)
        {
            // Returns the number of stored statuses that the given collection contains.
            return DbSet.DeleteManyAsync(e => collection.Contains(e));
        }
    }
}
