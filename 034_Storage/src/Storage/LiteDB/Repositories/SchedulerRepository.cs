/*
 * Gives scheduler records a LiteDB collection with the generic operations.
 */
using Core.Model;
using LiteDB.Async;

namespace Storage.LiteDB.Repositories
{
    public class SchedulerRepository : GenericRepositoryAsync<SchedulerModel>, ISchedulerRepository
    {
        public SchedulerRepository(ILiteDatabaseAsync db) : base(db)
        {
        }
    }
}
