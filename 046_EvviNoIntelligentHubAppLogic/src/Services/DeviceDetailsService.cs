using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.App.Logic.Apis;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;

namespace EvviNo.IntelligentHub.App.Logic.Services
{
    /// <summary>
    /// Performs DeviceDetails action calls.
    /// </summary>
    public class DeviceDetailsService : IDeviceDetailsService
    {
        /// <summary>
        ///  The deviceDetails API
        /// </summary>
        private readonly IDeviceDetailsApi deviceDetailsApi;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceDetailsService"/> class.
        /// </summary>
        /// <param name="deviceDetailsApi">The device details API.</param>
        public DeviceDetailsService(IDeviceDetailsApi deviceDetailsApi)
        {
            // Unlike BrandingService, this class does not validate its dependency. A null API only
            // fails on the first call.
            this.deviceDetailsApi = deviceDetailsApi;
        }

        /// <summary>
        /// Gets the device details asynchronous.
        /// </summary>
        /// <param name="deviceUdid">The device udid.</param>
        /// <returns>DeviceDetails<see cref="DeviceDetails"/> object.</returns>
        public Task<DeviceDetails> GetDeviceDetailsDataAsync(string deviceUdid)
        {
            // Every method here is a plain pass-through that returns the API task as it is. It is
            // not awaited or wrapped, so exceptions and faults reach the caller unchanged.
            return deviceDetailsApi.GetDeviceDetailsAsync(deviceUdid);
        }

        /// <summary>
        /// Gets the enabled actions asynchronous.
        /// </summary>
        /// <param name="deviceUdid">The device udid.</param>
        /// <returns>EnabledActions<see cref="EnabledActions"/> object.</returns>
        public Task<EnabledActions> GetEnabledActionsDataAsync(string deviceUdid)
        {
            return deviceDetailsApi.GetEnabledActionsAsync(deviceUdid);
        }

        /// <summary>
        /// Gets the device profiles asynchronous.
        /// </summary>
        /// <param name="deviceUdid">The device udid.</param>
        /// <returns>DeviceProfile enumerables<see cref="IEnumerable{DeviceProfile}"/> object.</returns>
        public Task<IEnumerable<DeviceProfile>> GetDeviceProfilesDataAsync(string deviceUdid)
        {
            return deviceDetailsApi.GetDeviceProfilesAsync(deviceUdid);
        }

        /// <summary>
        /// Executes the quick actions asynchronous.
        /// </summary>
        /// <param name="installUrl">The install URL.</param>
        /// <returns>QuickActionStatus<see cref="QuickActionStatus"/> object.</returns>
        public Task<QuickActionStatus> ExecuteQuickActionDataAsync(string installUrl)
        {
            // Unlike the per-device calls, the action methods take an install URL rather than a
            // device udid. Callers must supply the URL exactly as the API expects it.
            return deviceDetailsApi.ExecuteQuickActionAsync(installUrl);
        }

        /// <summary>
        /// Gets the security details asynchronous.
        /// </summary>
        /// <param name="deviceUdid">The device udid.</param>
        /// <returns>SecurityDetails <see cref="SecurityDetails"/> object.</returns>
        public Task<SecurityDetails> GetSecurityDetailsDataAsync(string deviceUdid)
        {
            return deviceDetailsApi.GetSecurityDetailsAsync(deviceUdid);
        }

        /// <summary>
        /// Gets the device sync data asynchronous.
        /// </summary>
        /// <param name="deviceUdid">The device udid.</param>
        /// <returns>Bool <see cref="bool"/> object.</returns>
        public Task<bool> PostSyncDeviceDataAsync(string deviceUdid)
        {
            return deviceDetailsApi.PostSyncDeviceAsync(deviceUdid);
        }

        /// <summary>
        /// Puts the profile action data asynchronous.
        /// </summary>
        /// <param name="deviceUdid">The device udid.</param>
        /// <param name="profileId">The profile identifier.</param>
        /// <returns>Bool <see cref="bool"/> object.</returns>
        public Task<bool> PutProfileActionDataAsync(string deviceUdid, string profileId)
        {
            // PutProfileActionDataAsync and DeleteProfileActionDataAsync target the same device
            // and profile pair. Only the verb used by the API differs.
            return deviceDetailsApi.PutProfileActionAsync(deviceUdid, profileId);
        }

        /// <summary>
        /// Deletes the profile action data asynchronous.
        /// </summary>
        /// <param name="deviceUdid">The device udid.</param>
        /// <param name="profileId">The profile identifier.</param>
        /// <returns>Bool <see cref="bool"/> object.</returns>
        public Task<bool> DeleteProfileActionDataAsync(string deviceUdid, string profileId)
        {
            return deviceDetailsApi.DeleteProfileActionAsync(deviceUdid, profileId);
        }

        /// <summary>
        /// Wipes the device action data asynchronous.
        /// </summary>
        /// <param name="installUrl">The install URL.</param>
        /// <returns>Bool <see cref="bool"/> object.</returns>
        public Task<bool> WipeDeviceActionDataAsync(string installUrl)
        {
            // Wipe and delete are destructive. This layer adds no confirmation or guard before
            // forwarding them.
            return deviceDetailsApi.WipeDeviceActionAsync(installUrl);
        }

        /// <summary>
        /// Locks the device action data asynchronous.
        /// </summary>
        /// <param name="installUrl">The install URL.</param>
        /// <param name="unlockPin">The unlock pin.</param>
        /// <returns>Bool <see cref="bool"/> object.</returns>
        public Task<bool> LockDeviceActionDataAsync(string installUrl, string unlockPin)
        {
            // The unlock pin is forwarded as received. Any validation of its format rests with the
            // API.
            return deviceDetailsApi.LockDeviceActionAsync(installUrl, unlockPin);
        }

        /// <summary>
        /// Deletes the device action data asynchronous.
        /// </summary>
        /// <param name="installUrl">The install URL.</param>
        /// <returns>Bool <see cref="bool"/> object.</returns>
        public Task<bool> DeleteDeviceActionDataAsync(string installUrl)
        {
            return deviceDetailsApi.DeleteDeviceActionAsync(installUrl);
        }

        /// <summary>
        /// Changes the device passcode data asynchronous.
        /// </summary>
        /// <param name="installUrl">The install URL.</param>
        /// <param name="passcode">The passcode.</param>
        /// <returns>Bool <see cref="bool"/> object.</returns>
        public Task<bool> ChangeDevicePasscodeDataAsync(string installUrl, string passcode)
        {
            // The new passcode is forwarded as received. No length or format rules are enforced
            // here.
            return deviceDetailsApi.ChangeDevicePasscodeAsync(installUrl, passcode);
        }

        /// <summary>
        /// Finds the device action data asynchronous.
        /// </summary>
        /// <param name="installUrl">The install URL.</param>
        /// <param name="findDeviceData">The find device data.</param>
        /// <returns>Bool <see cref="bool"/> object.</returns>
        public Task<bool> FindDeviceActionDataAsync(string installUrl, FindDevice findDeviceData)
        {
            // findDeviceData is passed through without any null check.
            return deviceDetailsApi.FindDeviceActionAsync(installUrl, findDeviceData);
        }
    }
}
