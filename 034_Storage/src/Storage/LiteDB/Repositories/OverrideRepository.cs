/*
 * Gives override records a LiteDB collection with the generic operations.
 */
using Core.Model;
using LiteDB.Async;
using Storage.LiteDB.Repositories;

namespace Storage.LiteDB.Repositories
{
    public class OverrideRepository : GenericRepositoryAsync<OverrideModel>, IOverrideRepository
    {
        public OverrideRepository(ILiteDatabaseAsync db) : base(db)
        {
        }
    }
}
