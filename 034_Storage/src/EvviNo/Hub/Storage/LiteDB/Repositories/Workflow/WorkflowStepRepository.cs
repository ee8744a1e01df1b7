/*
 * Stores workflow step records in LiteDB through the generic async repository. It replaces the
 * bulk delete so every stored step in the given collection is removed and the number deleted is
 * returned.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Model;
using LiteDB.Async;
using Storage.LiteDB.Repositories;

namespace EvviNo.Hub.Storage.LiteDB.Repositories.Workflow
{
    public class WorkflowStepRepository
        : GenericRepositoryAsync<WorkflowStepModel>, IWorkflowStepRepository
    {
        public WorkflowStepRepository(ILiteDatabaseAsync db) : base(db)
        {
        }

        public override Task<int> DeleteManyAsync(ICollection<WorkflowStepModel> collection)
        {
            return DbSet.DeleteManyAsync(e => collection.Contains(e));
        }
    }
}
