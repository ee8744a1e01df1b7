/*
 * Keeps app dependency records in a LiteDB collection through the generic repository. Single
 * delete works by application id.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.Model;
using LiteDB.Async;

namespace Storage.LiteDB.Repositories
{
    /// <summary>
    /// Mapping AppDependencyModel
    /// </summary>
    public class AppDependencyRepository : GenericRepositoryAsync<AppDependencyModel>, IAppDependencyRepository
    {
        public AppDependencyRepository(ILiteDatabaseAsync db) :base(db)
        {
        }

        public override Task<int> DeleteAsync(AppDependencyModel entity)
        {
            // All records with this ApplicationId are removed, so several dependency rows of one
            // application go in one call.
            return DbSet.DeleteManyAsync(e=> e.ApplicationId.Equals(entity.ApplicationId));
        }

        public override Task<int> DeleteManyAsync(ICollection<AppDependencyModel> collection)
        {
            // Same collection filter as the base class.
            return this.DbSet.DeleteManyAsync(e => collection.Contains(e));
        }
    }
}
