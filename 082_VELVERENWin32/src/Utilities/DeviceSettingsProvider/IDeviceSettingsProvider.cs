namespace VELVEREN.Win32.Utilities.DeviceSettingsProvider
{
    using EvviNo.Hub.Device.Management.Models;
    using System.Threading.Tasks;

    public interface IDeviceSettingsProvider
    {
        /// <summary>
        /// Provides device settings asynchronously using the current user context and the device's OS platform
        /// </summary>
        /// <returns>The <see cref="Task"/></returns>
        Task<DeviceSettings> ProvideDeviceSettingsAsync();

        /// <summary>
        /// Retrieving of device and logged in user information. This method provides current user information compared to ProvideDeviceSettingsAsync method
        /// which send System user information.
        /// </summary>
        /// <returns>THe <see cref="Task"/></returns>
        Task<DeviceSettings> ProvideDeviceSettingsForCurrentUserAsync();

        /// <summary>
        /// Provides Only the device's OS details asynchronously using the current user context and the device's OS platform
        /// </summary>
        /// <returns>The <see cref="Task"/></returns>
        Task<DeviceSettings> ProvideDeviceSettingsWithOnlyDeviceDetailsAsync();
    }
}
