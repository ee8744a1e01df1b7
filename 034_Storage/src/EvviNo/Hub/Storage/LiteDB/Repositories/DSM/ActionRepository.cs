/*
 * Stores DSM action records in LiteDB using only the inherited generic async repository members.
 */
using LiteDB.Async;
using Storage.LiteDB.Repositories;
using Core.Model;

namespace EvviNo.Hub.Storage.LiteDB.Repositories.DSM
{
    public class ActionRepository
        : GenericRepositoryAsync<DsmActionStoreModel>, IActionRepository
    {
        public ActionRepository(ILiteDatabaseAsync db) : base(db)
        {
        }
    }
}
