/*
 * Declares the support data calls: the user's devices, resource links, contact info, allowed
 * ownership types and MFA devices. It also covers registering a new device by QR code or by email
 * or text message.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;

namespace EvviNo.IntelligentHub.App.Logic.Interfaces
{
    public interface IDeviceSupportService
    {
        Task<IEnumerable<MyDevice>> GetMyDevicesDataAsync();

        Task<ResourcesLinks> GetResourcesLinksDataAsync();

        Task<ContactInfo> GetContactInfoDataAsync();

        Task<AllowedOwnershipTypes> GetAllowedOwnershipTypesDataAsync();

        /// <summary>
        /// QR code registration returns QRCodeData, while the email or text path returns only a
        /// boolean.
        /// </summary>
        Task<QRCodeData> PostQRCodeRegisterDeviceDataAsync(RegisterDevice newDeviceInfo);

        // Passcode
        Task<IEnumerable<MyMfaDevice>> GetMyMfaDevicesDataAsync();

        /// <summary>
        /// Takes the UDID of the device to make the preferred MFA device.
        /// </summary>
        Task<bool> ChangePreferredMfaDeviceDataAsync(string deviceUdid);

        // Device registration
        Task<bool> PostEmailOrTextMessageRegisterDeviceDataAsync(RegisterDevice newDeviceInfo);
    }
}
