/*
 * Stores time window records in LiteDB using only the inherited generic async repository members,
 * adding nothing.
 */
using LiteDB.Async;
using Storage.LiteDB.Repositories;
using Core.Model;

namespace EvviNo.Hub.Storage.LiteDB.Repositories.TimeWindow
{
    public class TimeWindowRepository
        : GenericRepositoryAsync<TimeWindowModel>, ITimeWindowRepository
    {
        public TimeWindowRepository(ILiteDatabaseAsync db) : base(db)
        {
        }
    }
}
