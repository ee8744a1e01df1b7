namespace VELVEREN.Win32.Utilities.DeviceEventPublisherContract
{
    using VELVEREN.Win32.Utilities.DeviceEventPublisher;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// Interface for device registry provider
    /// </summary>
    public interface IDeviceEventStoreProvider
    {
        /// <summary>
        /// Create store for device in CPP device registry
        /// </summary>
        Task<bool> SaveEventsAsync(IEnumerable<DeviceEventStoreEntity> deviceEvents);

        Task<IEnumerable<DeviceEventStoreEntity>> GetEventsByTypeAsync(string eventType);

        Task<IEnumerable<DeviceEventStoreEntity>> GetAllEventsAsync();

        Task<bool> DeleteEventsAsync(IEnumerable<DeviceEventStoreEntity> deviceEvents);
    }
}
