/*
 * Keeps workflow models in a LiteDB collection through the generic repository. It overrides single
 * and collection deletes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.Model;
using LiteDB.Async;
using Storage.LiteDB.Repositories;

namespace EvviNo.Hub.Storage.LiteDB.Repositories.Workflow
{
    public class WorkflowRepository : GenericRepositoryAsync<WorkflowModel>, IWorkflowRepository
    {
        public WorkflowRepository(ILiteDatabaseAsync db) : base(db)
        {
        }

        /// <inheritdoc/>
        public override Task<int> DeleteAsync(WorkflowModel entity)
        {
            // Deletes by Uuid rather than by document id, removing all stored workflows with that
            // Uuid and returning the count.
            return DbSet.DeleteManyAsync(e => e.Uuid.Equals(entity.Uuid));
        }

        /// <inheritdoc/>
        public override Task<int> DeleteManyAsync(ICollection<WorkflowModel> collection)
        {
            // Same collection filter as the base class.
            return this.DbSet.DeleteManyAsync(e  => collection.Contains(e));
        }
    }
}
