/*
 * Gives changed device sensor records a LiteDB collection with the generic operations.
 */
using Core.Model;
using LiteDB.Async;
using Storage.LiteDB.Repositories;

namespace Storage.LiteDB.Repositories
{
    public class DeviceSensorChangeRepository : GenericRepositoryAsync<ChangedDeviceSensorModel>, IDeviceSensorChangeRepository
    {
        public DeviceSensorChangeRepository(ILiteDatabaseAsync db) : base(db)
        {
        }
    }
}
