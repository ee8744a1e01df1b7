using Core.Model.Dem;
using Storage.Repositories;

namespace EvviNo.Hub.Storage.LiteDB.Repositories.Dem
{
    public interface IDemPrivilegeElevationProfileRepository : IGenericRepositoryAsync<DemPrivilegeElevationProfileEntity>
    {
    }
}
