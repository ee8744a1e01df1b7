/*
 * Declares the data calls for one device. Details, enabled actions, profiles and security data are
 * read by device UDID, and the device commands return a boolean result.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;

namespace EvviNo.IntelligentHub.App.Logic.Interfaces
{
    public interface IDeviceDetailsService
    {
        Task<DeviceDetails> GetDeviceDetailsDataAsync(string deviceUdid);

        Task<EnabledActions> GetEnabledActionsDataAsync(string deviceUdid);

        Task<IEnumerable<DeviceProfile>> GetDeviceProfilesDataAsync(string deviceUdid);

        /// <summary>
        /// Takes an install URL instead of a UDID, and returns a QuickActionStatus instead of a
        /// boolean.
        /// </summary>
        Task<QuickActionStatus> ExecuteQuickActionDataAsync(string installUrl);

        Task<SecurityDetails> GetSecurityDetailsDataAsync(string deviceUdid);

        Task<bool> PostSyncDeviceDataAsync(string deviceUdid);

        /// <summary>
        /// Installing or removing a profile needs both the device UDID and the profile id.
        /// </summary>
        Task<bool> PutProfileActionDataAsync(string deviceUdid, string profileId);

        Task<bool> DeleteProfileActionDataAsync(string deviceUdid, string profileId);

        /// <summary>
        /// The wipe, lock, delete, passcode and find commands are addressed by install URL, not by
        /// device UDID.
        /// </summary>
        Task<bool> WipeDeviceActionDataAsync(string installUrl);

        Task<bool> LockDeviceActionDataAsync(string installUrl, string unlockPin);

        Task<bool> DeleteDeviceActionDataAsync(string installUrl);

        Task<bool> ChangeDevicePasscodeDataAsync(string installUrl, string passcode);

        Task<bool> FindDeviceActionDataAsync(string installUrl, FindDevice findDeviceData);
    }
}
