/*
 * Collects basic hardware and OS details into a snake_case key map, and reads the enrolled user's
 * identifier as a Guid.
 */
using VELVEREN.Win32.Utilities.DeviceInformationProvider;
using VELVEREN.Win32.Utilities.UserInfo;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;

namespace EvviNo.Hub.DeviceManagementResources.DeviceDetails
{
	public class DeviceDetailsProvider : IDeviceDetailsProvider
	{
		private readonly IDeviceInformationProvider deviceInformationProvider;
		private readonly IUserProvider userProvider;

		public DeviceDetailsProvider(IDeviceInformationProvider deviceInformationProvider, IUserProvider userProvider)
		{
			this.deviceInformationProvider = deviceInformationProvider;
			this.userProvider = userProvider;
		}

		/// <summary>
		/// Reads the device detail once and copies nine of its fields under fixed keys. Values are
		/// passed through unchanged, so a null field becomes a null entry.
		/// </summary>
		public IDictionary<string, object> GetDeviceInformation()
		{
			var deviceDetail = deviceInformationProvider.GetDeviceDetail();
			return new Dictionary<string, object>
			{
				{ "serial_number", deviceDetail.SerialNumber },
				{ "device_reported_name", deviceDetail.DeviceReportedName },
				{ "device_model_name", deviceDetail.DeviceModelName },
				{ "os_version", deviceDetail.OsVersion },
				{ "licensing_info", deviceDetail.LicensingInfo },
				{ "hardware_identifier", deviceDetail.HardwareIdentifier},
				{ "operating_system_name",deviceDetail.OperatingSystemName},
				{ "os_display_name" , deviceDetail.OsDisplayName},
				{ "os_version_display_name" , deviceDetail.OsVersionDisplayName},
			};
		}

		/// <summary>
		/// Guid.Parse throws if the provider returns null or a string that is not a GUID. Callers
		/// must handle that exception, because nothing here catches it.
		/// </summary>
		public async Task<Guid> GetDeviceEnrollmentUserUuid()
			=> Guid.Parse(await userProvider.GetUserUuidAsync().ConfigureAwait(false));
	}
}
