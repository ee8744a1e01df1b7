/*
 * Gives write-ahead store records a LiteDB collection with only the generic repository's
 * operations.
 */
using Core.Model;
using LiteDB.Async;
using Storage.LiteDB.Repositories;

namespace EvviNo.Hub.Storage.LiteDB.Repositories.WriteAheadStore
{
    public class WriteAheadStoreRepository : GenericRepositoryAsync<WriteAheadStoreModel>, IWriteAheadStoreRepository
    {
        public WriteAheadStoreRepository(ILiteDatabaseAsync db) : base(db)
        {
        }
    }
}
