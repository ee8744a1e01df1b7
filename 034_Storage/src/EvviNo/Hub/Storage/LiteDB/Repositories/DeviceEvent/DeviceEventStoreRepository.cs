/*
 * Stores device events published by the device event publisher in LiteDB using only the inherited
 * generic async repository members.
 */
using VELVEREN.Win32.Utilities.DeviceEventPublisher;
using LiteDB.Async;
using Storage.LiteDB.Repositories;

namespace EvviNo.Hub.Storage.LiteDB.Repositories.DeviceEvent
{
    public class DeviceEventStoreRepository
        : GenericRepositoryAsync<DeviceEventStoreEntity>, IDeviceEventStoreRepository
    {
        public DeviceEventStoreRepository(ILiteDatabaseAsync db) : base(db)
        {
        }
    }
}
