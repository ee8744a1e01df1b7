/*
 * Gives baseline concurrency status a LiteDB collection with the generic operations.
 */
using Core.Model;
using LiteDB.Async;

namespace Storage.LiteDB.Repositories
{
    public class BaselineConcurrencyRepository : GenericRepositoryAsync<BaselineConcurrencyStatusModel>, IBaselineConcurrencyRepository
    {
        public BaselineConcurrencyRepository(ILiteDatabaseAsync db) : base(db)
        {
        }
    }
}
