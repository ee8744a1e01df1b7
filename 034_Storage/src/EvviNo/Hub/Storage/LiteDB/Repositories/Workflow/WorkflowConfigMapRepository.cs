/*
 * Keeps workflow config map records in a LiteDB collection named after the model type. It adds its
 * own delete rules on top of the generic repository.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.Model;
using LiteDB.Async;
using Storage.LiteDB.Repositories;

namespace EvviNo.Hub.Storage.LiteDB.Repositories.Workflow
{
    public class WorkflowConfigMapRepository : GenericRepositoryAsync<WorkflowConfigMapModel>, IWorkflowConfigMapRepository
    {
        public WorkflowConfigMapRepository(ILiteDatabaseAsync db) : base(db)
        {
        }

        public override Task<int> DeleteAsync(WorkflowConfigMapModel entity)
        {
            // Every record with this config bundle uuid is removed, not only the passed instance,
            // and the removed count is returned.
            return DbSet.DeleteManyAsync(e => e.ConfigBundleUuid.Equals(entity.ConfigBundleUuid));
        }

        public override Task<int> DeleteManyAsync(ICollection<WorkflowConfigMapModel> collection)
        {
            // Same collection filter as the base class.
            return this.DbSet.DeleteManyAsync(e => collection.Contains(e));
        }
    }
}
