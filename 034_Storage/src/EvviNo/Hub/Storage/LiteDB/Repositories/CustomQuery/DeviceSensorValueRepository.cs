/*
 * Keeps device sensor values in LiteDB, keyed by their composite key. It adds a per-user delete by
 * attribute uuid.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Model;
using LiteDB;
using LiteDB.Async;
using Storage.LiteDB.Repositories;

namespace EvviNo.Hub.Storage.LiteDB.Repositories.CustomQuery
{
    public class DeviceSensorValueRepository
        : GenericRepositoryAsync<DeviceSensorValueModel>, IDeviceSensorValueRepository
    {
        static DeviceSensorValueRepository()
        {
            // Sets CompositeKey as the document id in the process-wide global mapper, with auto id
            // on. A static constructor runs once, before the first instance is built.
            BsonMapper.Global.Entity<DeviceSensorValueModel>().Id(oid => oid.CompositeKey, true);
        }

        public DeviceSensorValueRepository(ILiteDatabaseAsync db) : base(db)
        {
        }

        public Task<int> DeleteAsync(ICollection<string> uuids, string userSid)
        {
            // Both conditions must hold. For uuids {a, b} and user S, a record with AttributeUuid
            // a owned by another user stays. The result is the count deleted.
            return DbSet.DeleteManyAsync(e => uuids.Contains(e.AttributeUuid) && e.UserSid == userSid);
        }
    }
}
