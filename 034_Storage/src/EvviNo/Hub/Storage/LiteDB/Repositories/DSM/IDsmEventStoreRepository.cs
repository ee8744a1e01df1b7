using Core.Model.DSM;
using Storage.Repositories;

namespace EvviNo.Hub.Storage.LiteDB.Repositories.DSM
{
    public interface IDsmEventStoreRepository : IGenericRepositoryAsync<DsmEventStoreModel>
    {
    }
}
