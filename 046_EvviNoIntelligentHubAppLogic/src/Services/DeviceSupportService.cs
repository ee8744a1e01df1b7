/*
 * Forwards every device support request to IDeviceSupportApi and returns the API's task unchanged.
 * No method awaits, caches, retries or catches, so results, nulls and exceptions come straight
 * from the API layer.
 */
using EvviNo.IntelligentHub.App.Logic.Apis;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;

namespace EvviNo.IntelligentHub.App.Logic.Services
{
    /// <summary>
    /// Each method returns the API task directly instead of awaiting it, so any exception is raised
    /// when the caller awaits.
    /// </summary>
    public class DeviceSupportService : IDeviceSupportService
    {
        /// <summary>
        /// API Implementation class reference declaration
        /// </summary>
        private readonly IDeviceSupportApi deviceSupportApi;

        /// <summary>
        /// Constructor to Initializes the instance of <see cref="DeviceSupportService"/> class.
        /// </summary>
        /// <param name="deviceSupportApi">deviceSupportApi</param>
        public DeviceSupportService(IDeviceSupportApi deviceSupportApi)
        {
            // The single dependency; every method below delegates to it.
            this.deviceSupportApi = deviceSupportApi;
        }

        /// <inheritdoc/>
        public Task<IEnumerable<MyDevice>> GetMyDevicesDataAsync()
        {
            return deviceSupportApi.GetMyDevicesAsync();
        }

        /// <inheritdoc/>
        public Task<ResourcesLinks> GetResourcesLinksDataAsync()
        {
            return deviceSupportApi.GetResourcesLinksAsync();
        }

        /// <inheritdoc/>
        public Task<AllowedOwnershipTypes> GetAllowedOwnershipTypesDataAsync()
        {
            return deviceSupportApi.GetAllowedOwnershipTypesAsync();
        }

        /// <inheritdoc/>
        public Task<QRCodeData?> PostQRCodeRegisterDeviceDataAsync(RegisterDevice newDeviceInfo)
        {
            // The result is nullable and is passed through as is, so callers must handle a null QR
            // payload.
            return deviceSupportApi.PostQRCodeRegisterDeviceAsync(newDeviceInfo);
        }

        /// <inheritdoc/>
        public Task<IEnumerable<MyMfaDevice>> GetMyMfaDevicesDataAsync()
        {
            return deviceSupportApi.GetMyMfaDevicesAsync();
        }

        /// <inheritdoc/>
        public Task<bool> ChangePreferredMfaDeviceDataAsync(string deviceUdid)
        {
            // Returns the API's bool without interpretation; a false value is not turned into an
            // error here.
            return deviceSupportApi.ChangePreferredMfaDeviceAsync(deviceUdid);
        }

        /// <inheritdoc/>
        public Task<bool> PostEmailOrTextMessageRegisterDeviceDataAsync(RegisterDevice newDeviceInfo)
        {
            return deviceSupportApi.PostEmailOrTextMessageRegisterDeviceAsync(newDeviceInfo);
        }

        /// <inheritdoc/>
        public Task<ContactInfo?> GetContactInfoDataAsync()
        {
            // A nullable result, passed through unchanged.
            return deviceSupportApi.GetContactInfoAsync();
        }
    }
}
