/*
 * Stores DSM task schedule records in LiteDB using only the inherited generic async repository
 * members, adding nothing.
 */
using LiteDB.Async;
using Storage.LiteDB.Repositories;
using Core.Model;

namespace EvviNo.Hub.Storage.LiteDB.Repositories.DSM
{
    public class DsmTaskScheduleRepository
        : GenericRepositoryAsync<DsmTaskSchedulerModel>, IDsmTaskScheduleRepository
    {
        public DsmTaskScheduleRepository(ILiteDatabaseAsync db) : base(db)
        {
        }
    }
}
