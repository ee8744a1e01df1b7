/*
 * Stores DSM event records in LiteDB using only the inherited generic async repository members,
 * adding nothing.
 */
using LiteDB.Async;
using Storage.LiteDB.Repositories;
using Core.Model.DSM;

namespace EvviNo.Hub.Storage.LiteDB.Repositories.DSM
{
    public class DsmEventStoreRepository
        : GenericRepositoryAsync<DsmEventStoreModel>, IDsmEventStoreRepository
    {
        public DsmEventStoreRepository(ILiteDatabaseAsync db) : base(db)
        {
        }
    }
}
