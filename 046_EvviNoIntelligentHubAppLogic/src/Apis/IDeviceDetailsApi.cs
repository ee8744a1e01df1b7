using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;

namespace EvviNo.IntelligentHub.App.Logic.Apis;

/// <summary>
/// Device details API client interface.
/// </summary>
public interface IDeviceDetailsApi
{
    /// <summary>
    /// Gets device details.
    /// </summary>
    /// <param name="deviceUdid">Device UDID.</param>
    /// <returns>Device details.</returns>
    Task<DeviceDetails> GetDeviceDetailsAsync(string deviceUdid);

    /// <summary>
    /// Gets enabled actions.
    /// </summary>
    /// <param name="deviceUdid">Device UDID.</param>
    /// <returns>Enabled actions.</returns>
    Task<EnabledActions> GetEnabledActionsAsync(string deviceUdid);

    /// <summary>
    /// Gets device profiles.
    /// </summary>
    /// <param name="deviceUdid">Device UDID.</param>
    /// <returns>Device profiles.</returns>
    Task<IEnumerable<DeviceProfile>> GetDeviceProfilesAsync(string deviceUdid);

    /// <summary>
    /// Executes quick action.
    /// </summary>
    /// <param name="installUrl">Action url.</param>
    /// <returns>Quick action status.</returns>
    Task<QuickActionStatus> ExecuteQuickActionAsync(string installUrl);

    /// <summary>
    /// Executes Get security details.
    /// </summary>
    /// <param name="deviceUdid">Device UDID.</param>
    /// <returns>Device security details.</returns>
    Task<SecurityDetails> GetSecurityDetailsAsync(string deviceUdid);

    /// <summary>
    /// Post device sync with server.
    /// </summary>
    /// <param name="deviceUdid">Device UDID.</param>
    /// <returns><c>true</c> if successful, otherwise <c>false</c>.</returns>
    Task<bool> PostSyncDeviceAsync(string deviceUdid);

    /// <summary>
    /// Install profile action.
    /// </summary>
    /// <param name="deviceUdid">Device UDID.</param>
    /// <param name="profileId">Profile ID.</param>
    /// <returns><c>true</c> if successful, otherwise <c>false</c>.</returns>
    Task<bool> PutProfileActionAsync(string deviceUdid, string profileId);

    /// <summary>
    /// Remove profile action.
    /// </summary>
    /// <param name="deviceUdid">Device UDID.</param>
    /// <param name="profileId">Profile ID.</param>
    /// <returns><c>true</c> if successful, otherwise <c>false</c>.</returns>
    Task<bool> DeleteProfileActionAsync(string deviceUdid, string profileId);

    /// <summary>
    /// Execute wipe device action.
    /// </summary>
    /// <param name="installUrl">Action url.</param>
    /// <returns><c>true</c> if successful, otherwise <c>false</c>.</returns>
    Task<bool> WipeDeviceActionAsync(string installUrl);

    /// <summary>
    /// Execute lock device action.
    /// </summary>
    /// <param name="installUrl">Action url.</param>
    /// <param name="unlockPin">Unlock PIN.</param>
    /// <returns><c>true</c> if successful, otherwise <c>false</c>.</returns>
    Task<bool> LockDeviceActionAsync(string installUrl, string unlockPin);

    /// <summary>
    /// Execute delete device action.
    /// </summary>
    /// <param name="installUrl">Action url.</param>
    /// <returns><c>true</c> if successful, otherwise <c>false</c>.</returns>
    Task<bool> DeleteDeviceActionAsync(string installUrl);

    /// <summary>
    /// Execute change device passcode action.
    /// </summary>
    /// <param name="installUrl">Action url.</param>
    /// <param name="passcode">Value for passcode.</param>
    /// <returns><c>true</c> if successful, otherwise <c>false</c>.</returns>
    Task<bool> ChangeDevicePasscodeAsync(string installUrl, string passcode);

    /// <summary>
    /// Execute find device action.
    /// </summary>
    /// <param name="installUrl">Action url.</param>
    /// <param name="findDeviceData">The FindDevice data framework.</param>
    /// <returns><c>true</c> if successful; otherwise false.</returns>
    Task<bool> FindDeviceActionAsync(string installUrl, FindDevice findDeviceData);
}
