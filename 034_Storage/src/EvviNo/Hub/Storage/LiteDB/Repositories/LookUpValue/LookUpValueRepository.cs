/*
 * Stores look-up value records in LiteDB using only the inherited generic async repository
 * members, adding nothing.
 */
using LiteDB.Async;
using Storage.LiteDB.Repositories;
using Core.Model;

namespace EvviNo.Hub.Storage.LiteDB.Repositories.LookUpValue
{
    public class LookUpValueRepository
        : GenericRepositoryAsync<LookUpValueModel>, ILookUpValueRepository
    {
        public LookUpValueRepository(ILiteDatabaseAsync db) : base(db)
        {
        }
    }
}
