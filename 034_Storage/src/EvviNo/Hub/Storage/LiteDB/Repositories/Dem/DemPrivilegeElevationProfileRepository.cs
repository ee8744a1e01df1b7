/*
 * Stores privilege elevation profiles in LiteDB, keyed by ProfileId.
 */
using LiteDB;
using LiteDB.Async;
using Storage.LiteDB.Repositories;
using Core.Model.Dem;

namespace EvviNo.Hub.Storage.LiteDB.Repositories.Dem
{
    public class DemPrivilegeElevationProfileRepository : GenericRepositoryAsync<DemPrivilegeElevationProfileEntity>, IDemPrivilegeElevationProfileRepository
    {
        static DemPrivilegeElevationProfileRepository()
        {
            // Registered once in the global mapper before the first instance, with auto id on. Any
            // other user of BsonMapper.Global sees it too.
            BsonMapper.Global.Entity<DemPrivilegeElevationProfileEntity>().Id(e => e.ProfileId, true);
        }

        public DemPrivilegeElevationProfileRepository(ILiteDatabaseAsync db) : base(db)
        {
        }
    }
}
