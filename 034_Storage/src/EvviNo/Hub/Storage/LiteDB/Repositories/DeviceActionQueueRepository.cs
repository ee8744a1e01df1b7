/*
 * Keeps device action queue entries in a LiteDB collection through the generic repository.
 * Deleting one entry removes every stored entry with the same action id and returns how many went.
 */
using System.Threading.Tasks;
using Core.Model;
using LiteDB.Async;
using Storage.LiteDB.Repositories;

namespace EvviNo.Hub.Storage.LiteDB.Repositories
{
    public class DeviceActionQueueRepository : GenericRepositoryAsync<DeviceActionQueueModel> , IDeviceActionQueueRepository
    {
        public DeviceActionQueueRepository(ILiteDatabaseAsync db) : base(db)
        {
        }

        public override Task<int> DeleteAsync(DeviceActionQueueModel entity)
        {
            return DbSet.DeleteManyAsync(e => e.ActionId.Equals(entity.ActionId));
        }
    }
}
