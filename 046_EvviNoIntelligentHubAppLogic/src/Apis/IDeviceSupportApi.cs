namespace EvviNo.IntelligentHub.App.Logic.Apis;

using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;

/// <summary>
/// Device support API client interface.
/// </summary>
public interface IDeviceSupportApi
{
	/// <summary>
	/// Gets list of devices asynchronous.
	/// </summary>
	/// <returns>List of Devices.</returns>
	Task<IEnumerable<MyDevice>> GetMyDevicesAsync();

	/// <summary>
	/// Gets resources links asynchronous.
	/// </summary>
	/// <returns>UserAssistance resource links.</returns>
	Task<ResourcesLinks> GetResourcesLinksAsync();

	/// <summary>
	/// Gets contact info asynchronous.
	/// </summary>
	/// <returns>Contact information.</returns>
	Task<ContactInfo> GetContactInfoAsync();

	/// <summary>
	/// Gets allowed ownership types asynchronous.
	/// </summary>
	/// <returns>Allowed OwnershipTypes</returns>
	Task<AllowedOwnershipTypes> GetAllowedOwnershipTypesAsync();

	/// <summary>
	/// Post QR Code register device asynchronous.
	/// </summary>
	/// <param name="newDeviceInfo">Required user info.</param>
	/// <returns>QRCode Data.</returns>
	Task<QRCodeData> PostQRCodeRegisterDeviceAsync(RegisterDevice newDeviceInfo);

	/// <summary>
	/// Gets list of MFA devices asynchronous.
	/// </summary>
	/// <returns>List of MFA Devices.</returns>
	Task<IEnumerable<MyMfaDevice>> GetMyMfaDevicesAsync();

	/// <summary>
	/// Changes device asynchronous.
	/// </summary>
	/// <param name="deviceUdid">Device udid to be change to MFA preferred device.</param>
	/// <returns>True on success; Otherwise False.</returns>
	Task<bool> ChangePreferredMfaDeviceAsync(string deviceUdid);

	/// <summary>
	/// Post Email or Text message register device asynchronous.
	/// </summary>
	/// <param name="newDeviceInfo">Required user info.</param>
	/// <returns>Boolean.</returns>
	Task<bool> PostEmailOrTextMessageRegisterDeviceAsync(RegisterDevice newDeviceInfo);
}
