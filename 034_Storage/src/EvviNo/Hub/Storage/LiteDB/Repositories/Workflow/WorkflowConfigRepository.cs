/*
 * Stores workflow trigger models through the generic repository in a collection named after the
 * trigger model type. It overrides single delete to work by config bundle id.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.Model;
using LiteDB.Async;
using Storage.LiteDB.Repositories;

namespace EvviNo.Hub.Storage.LiteDB.Repositories.Workflow
{
    /// <summary>
    /// It is used to map WorkflowConfiguration repository and LiteDb. 
    /// </summary>
    public class WorkflowConfigRepository : GenericRepositoryAsync<WorkflowTriggerModel>, IWorkflowConfigRepository
    {
        public WorkflowConfigRepository(ILiteDatabaseAsync db) : base(db)
        {
        }

        public override Task<int> DeleteAsync(WorkflowTriggerModel entity)
        {
            // Removes every trigger that shares the entity's config bundle id, so one call can
            // remove several triggers. The count returned is how many were deleted.
            return DbSet.DeleteManyAsync(e => e.ConfigBundleId.Equals(entity.ConfigBundleId));
        }

        public override Task<int> DeleteManyAsync(ICollection<WorkflowTriggerModel> collection)
        {
            // Same collection filter as the base class.
            return this.DbSet.DeleteManyAsync(e  => collection.Contains(e));
        }
    }
}
