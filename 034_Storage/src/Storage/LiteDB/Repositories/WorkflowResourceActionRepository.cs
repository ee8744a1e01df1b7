/*
 * Keeps workflow resource actions in a LiteDB collection. It re-declares collection delete with
 * the base filter.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.Model;
using LiteDB.Async;

namespace Storage.LiteDB.Repositories
{
    /// <summary>
    /// Mapping <see cref="WorkflowResourceActionModel"/> with repository
    /// </summary>
    public class WorkflowResourceActionRepository : GenericRepositoryAsync<WorkflowResourceActionModel>, IWorkflowResourceActionRepository
    {
        public WorkflowResourceActionRepository(ILiteDatabaseAsync db) : base(db)
        {
        }

        /// <inheritdoc/>
        public override Task<int> DeleteManyAsync(ICollection<WorkflowResourceActionModel> collection)
        {
            // Same collection filter as the base class.
            return this.DbSet.DeleteManyAsync(e => collection.Contains(e));
        }
    }
}
