using VELVEREN.Win32.Utilities.DeviceEventPublisher;
using Storage.Repositories;

namespace EvviNo.Hub.Storage.LiteDB.Repositories.DeviceEvent
{
    public interface IDeviceEventStoreRepository : IGenericRepositoryAsync<DeviceEventStoreEntity>
    {
    }
}
