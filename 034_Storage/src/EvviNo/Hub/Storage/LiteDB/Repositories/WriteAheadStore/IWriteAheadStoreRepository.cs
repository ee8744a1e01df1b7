using Core.Model;
using Storage.Repositories;

namespace EvviNo.Hub.Storage.LiteDB.Repositories.WriteAheadStore
{
    public interface IWriteAheadStoreRepository : IGenericRepositoryAsync<WriteAheadStoreModel>
    {
    }
}
