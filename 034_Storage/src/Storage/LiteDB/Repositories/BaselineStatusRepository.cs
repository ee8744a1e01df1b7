/*
 * Keeps baseline status records in a LiteDB collection through the generic repository. Single
 * delete works by baseline id.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.Model;
using LiteDB.Async;
using Storage.LiteDB.Repositories;

namespace Storage.LiteDB.Repositories
{
    public class BaselineStatusRepository : GenericRepositoryAsync<BaselineStatusModel>, IBaselineStatusRepository
    {
        public BaselineStatusRepository(ILiteDatabaseAsync db) : base(db)
        {
        }

        public override Task<int> DeleteAsync(BaselineStatusModel entity)
        {
            // Removes every status record sharing this BaselineId and returns the number removed.
            return this.DbSet.DeleteManyAsync(e => e.BaselineId.Equals(entity.BaselineId));
        }

        public override Task<int> DeleteManyAsync(ICollection<BaselineStatusModel> collection)
        {
            // Same collection filter as the base class.
            return this.DbSet.DeleteManyAsync(e => collection.Contains(e));
        }
    }
}
