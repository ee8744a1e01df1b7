/*
 * Manages BitLocker numerical-password protectors on volumes and keeps one encrypted copy of a
 * recovery key in agent settings. AddRecoveryKey, GetRecoveryKey and RemoveRecoveryKey call the
 * volume's protector methods directly and log each return value. The three cache methods store the
 * key under the setting "BitLockerNumericalPassword", encrypted with Protect and read back with
 * Unprotect. SaveStaticRecoveryKeyAsync combines these steps: it clears static protectors recorded
 * by the protector-model manager, adds the configured static key to the operating-system volume
 * (and to fixed volumes in enhanced mode), records each new protector ID, and then sends an IPC
 * request to the system process.
 */
using System;
using System.Threading.Tasks;
using System.Management;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.AgentHandler.Interrogator.Bitlocker;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.FeatureHelper;
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.ProtectorModel;
using EvviNo.Hub.Device.Management.Models;
using VELVEREN.Win32.Utilities.Extensions;
using EvviNo.Hub.Common.Extensions;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.RecoveryKeyRotation;
using System.Linq;
using System.Collections.Generic;

namespace EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.RecoveryKey
{
    public class RecoveryKeyManager : IRecoveryKeyManager
    {
        private readonly ILogger<RecoveryKeyManager> logger;

        public RecoveryKeyManager(
            IVolumeProvider volumeProvider,
            IProtectorModelManager protectorManager,
            IAgentSettingsProvider agentSetting,
            IIpcHelper ipcHelper,
            IDriveManagementObjectHelper driveManagementObjectHelper,
            IFeatureHelper featureHelper,
            ILogger<RecoveryKeyManager> logger)
        {
            VolumeProvider = volumeProvider;
            ProtectorManager = protectorManager;
            AgentSetting = agentSetting;
            IpcHelper = ipcHelper;
            DriveManagementObjectHelper = driveManagementObjectHelper;
            FeatureHelper = featureHelper;
            this.logger = logger;
        }

        private IProtectorModelManager ProtectorManager { get; }

        private IVolumeProvider VolumeProvider { get; }

        private IAgentSettingsProvider AgentSetting { get; }

        private IIpcHelper IpcHelper { get; }

        private IDriveManagementObjectHelper DriveManagementObjectHelper { get; }

        private IFeatureHelper FeatureHelper { get; }

        /// <summary>
        /// A null or empty key is passed to ProtectKeyWithNumericalPassword as null, and any other
        /// value is passed as given. The method returns the new protector ID. It returns null only
        /// when a ManagementException is thrown; other exceptions reach the caller, and the
        /// returned status code is only logged.
        /// </summary>
        public string AddRecoveryKey(IEncryptableVolume encryptableVolume, string key = "")
        {
            try
            {
                var keyValue = string.IsNullOrEmpty(key) ? null : key;
                var (returnValue, keyProtectorId) = encryptableVolume.ProtectKeyWithNumericalPassword(null, keyValue);

                logger.LogInformation($"MMI call Result. MethodName:ProtectKeyWithNumericalPassword; ReturnValue:{{ReturnValue}};VolumeKeyProtectorID:{{VolumeKeyProtectorID}}",
                    returnValue, keyProtectorId);

                return keyProtectorId;
            }
            catch (ManagementException managementException)
            {
                logger.LogError(managementException, "An error occurred while trying to execute the ProtectKeyWithNumericalPassword method." );
            }

            return null;
        }

        /// <summary>
        /// The status code is only logged and nothing is caught here, so a failing volume call
        /// reaches the caller.
        /// </summary>
        public string GetRecoveryKey(IEncryptableVolume encryptableVolume, string protectorId)
        {
            var (returnValue, numericalPassword) = encryptableVolume.GetKeyProtectorNumericalPassword(protectorId);

            logger.LogInformation($"MMI call Result. MethodName:GetKeyProtectorNumericalPassword; ReturnValue:{{ReturnValue}}; VolumeKeyProtectorID:{{VolumeKeyProtectorID}}",
                returnValue, protectorId);

            return numericalPassword;
        }

        /// <summary>
        /// A null, empty or whitespace key saves nothing and returns false; otherwise the result is
        /// whatever the settings provider reports for the Protect-encrypted value.
        /// </summary>
        public async Task<bool> AddRecoveryKeyToCacheAsync(string recoveryKey)
        {
            var status = false;
            if (!string.IsNullOrWhiteSpace(recoveryKey))
            {
                var protectedKey = recoveryKey.Protect();
                logger.LogDebug($"Adding Recovery Key to Cache");
                status = await AgentSetting.SaveAgentSettingAsync(new AgentSettingModel
                {
                    Key = "BitLockerNumericalPassword",
                    Value = protectedKey,
                });
            }

            return status;
        }

        /// <summary>
        /// Returns an empty string when the setting is missing, its value is null or it holds only
        /// whitespace; otherwise it returns the Unprotect result, the reverse of
        /// AddRecoveryKeyToCacheAsync.
        /// </summary>
        public async Task<string> GetRecoveryKeyFromCacheAsync()
        {
            logger.LogDebug($"Get Recovery Key from Cache");
            var recoveryKey = await AgentSetting.GetSettingsAsync("BitLockerNumericalPassword");
            var recoveryKeyValue = recoveryKey?.Value ?? string.Empty;
            return string.IsNullOrWhiteSpace(recoveryKeyValue) ? string.Empty : recoveryKeyValue.Unprotect();
        }

        public async Task<bool> RemoveRecoveryKeyFromCacheAsync()
        {
            return await AgentSetting.DeleteAgentSettingAsync("BitLockerNumericalPassword");
        }

        /// <summary>
        /// Suspends the volume's protectors, deletes the given one, and re-enables protectors in
        /// the finally block so a throwing delete does not leave protection disabled. Returns false
        /// only when one of the first two calls throws; their return values are logged but never
        /// change the result.
        /// </summary>
        public bool RemoveRecoveryKey(IEncryptableVolume encryptableVolume, string protectorId)
        {
            var status = true;
            try
            {
                var disableKeyProtectorsResponse = encryptableVolume.DisableKeyProtectors(0);
                logger.LogInformation($"MMI call Result. MethodName:DisableKeyProtectors; ReturnValue:{{ReturnValue}}; DisableCount:{{DisableCount}}", disableKeyProtectorsResponse, 0);

                var deleteKeyProtectorResponse = encryptableVolume.DeleteKeyProtector(protectorId);
                logger.LogInformation($"MMI call Result. MethodName:DeleteKeyProtector; ReturnValue:{{ReturnValue}}; VolumeKeyProtectorID:{{VolumeKeyProtectorID}}",
                    deleteKeyProtectorResponse, protectorId);
            }
            catch (Exception exception)
            {
                logger.LogError(exception, $"Removal of Key Protectors failed for {{protectorId}}", protectorId);
                status = false;
            }
            finally
            {
                var response = encryptableVolume.EnableKeyProtectors();
                logger.LogInformation($"MMI call Result. MethodName:EnableKeyProtectors; ReturnValue:{{ReturnValue}}", response);
            }

            return status;
        }

        /// <summary>
        /// Gathers stored records in the Active and PendingRemoval states and, for each ID, uses
        /// the first volume whose numerical-password protectors contain it. IDs found on no volume
        /// are skipped and keep their record. A record is deleted only after RemoveRecoveryKey
        /// succeeds for it.
        /// </summary>
        public async Task<bool> RemoveStaticRecoveryKeysAsync()
        {
            try
            {
                var status = false;

                // First removing stored keys
                var staticRecoveryKeys = await ProtectorManager.GetStoredProtectorModelsAsync(BitlockerProtectorStatus.Active);
                staticRecoveryKeys.AddRange(await ProtectorManager.GetStoredProtectorModelsAsync(BitlockerProtectorStatus.PendingRemoval));

                logger.LogDebug($"Removing Static Recovery Keys - {{Count}} ", staticRecoveryKeys.Count);

                var encryptableVolumes = VolumeProvider.EncryptableVolumes.ToList();
                foreach (var protectorId in staticRecoveryKeys.Select(recoveryKey => recoveryKey.ProtectorId))
                {
                    // Comparing with == true treats a volume whose protector lookup returns null
                    // as not matching.
                    var volume = encryptableVolumes.FirstOrDefault(v => DriveManagementObjectHelper.GetSpecifiedKeyProtectors(v, ProtectorType.NumericalPassword)?.Contains(protectorId) == true);
                    if (volume == null) continue;

                    status = RemoveRecoveryKey(volume, protectorId);
                    if (status)
                    {
                        await ProtectorManager.RemoveProtectorForIdAsync(protectorId);
                    }
                }

                // The result reflects only the last removal attempted; with no records, or none
                // found on any volume, it stays false.
                return status;
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Error occurred while removing static recovery keys");
                return false;
            }
        }

        /// <summary>
        /// Under local enforcement nothing is changed. Otherwise existing static keys are removed
        /// first, even when CreateStaticBitLockerRecoveryKey is false. Every exception is logged
        /// and swallowed, so callers cannot see whether the key was applied.
        /// </summary>
        public async Task SaveStaticRecoveryKeyAsync(EncryptionDetails encryptionDetails, bool isLocalEnforcement)
        {
            try
            {
                if (isLocalEnforcement)
                {
                    logger.LogDebug($"Since local enforcement is enabled, skipping SaveStaticRecoveryKey.");

                    return;
                }

                await RemoveStaticRecoveryKeysAsync();
                if (encryptionDetails.CreateStaticBitLockerRecoveryKey)
                {
                    var staticRecoveryKey = encryptionDetails.StaticRecoveryKey;
                    var rotationPeriod = encryptionDetails.RecoveryKeyRotationPeriod;
                    var gracePeriod = encryptionDetails.RecoveryKeyGracePeriod;

                    // This is read after the removal above, so it holds only Active records that
                    // survived it, for example IDs that matched no volume.
                    var storedModels = await ProtectorManager.GetStoredProtectorModelsAsync(BitlockerProtectorStatus.Active);

                    var volumeList = new List<IEncryptableVolume> { VolumeProvider.OperatingSystemVolume };
                    // Fixed volumes are included only when the encryption type is NotConfigured
                    // and the BitlockerEnhancementMode feature is on. For any other type the
                    // feature check is not even made.
                    var isEnhancedMode = encryptionDetails.EncryptionType == EncryptionType.NotConfigured
                        && await FeatureHelper.IsFeatureEnabledAsync("BitlockerEnhancementMode").ConfigureAwait(false);
                    if (isEnhancedMode)
                    {
                        volumeList.AddRange(VolumeProvider.FixedVolumes);
                    }

                    if (!string.IsNullOrEmpty(staticRecoveryKey))
                    {
                        logger.LogDebug($"BitLocker: StaticRecoveryKey Protection Begin");
                        foreach (var volume in volumeList)
                        {
                            var protectors = DriveManagementObjectHelper.GetSpecifiedKeyProtectors(volume, ProtectorType.NumericalPassword);
                            // A volume is skipped when any of its numerical-password protectors
                            // matches a surviving Active record, so it does not get a second
                            // recorded static protector.
                            var alreadyAvailableKey = protectors?.FirstOrDefault(protector =>
                                storedModels.Any(userKey => userKey.ProtectorId == protector));

                            if (alreadyAvailableKey != null)
                            {
                                logger.LogDebug($"Static recovery key available.");
                                continue;
                            }

                            var protectorId = AddRecoveryKey(volume, staticRecoveryKey);
                            // Only an ID that is not null, empty or an empty GUID is recorded as
                            // Active with the grace and rotation periods, so a failed add leaves
                            // no record.
                            if (!protectorId.IsNullOrEmptyOrEmptyGuid())
                            {
                                await ProtectorManager.SaveActiveBitlockerProtectorModelAsync(protectorId, gracePeriod, rotationPeriod);
                            }
                        }

                        logger.LogDebug($"BitLocker: StaticRecoveryKey Protection Ends");
                    }

                    // This request is sent whenever CreateStaticBitLockerRecoveryKey is true,
                    // including when the static key is empty and no volume was changed.
                    await IpcHelper.DelegateToSystemProcessIpcAsync(new VELVEREN.Win32.Agent.Entity.Ipc.IpcEntity
                    {
                        IpcTypes = VELVEREN.Win32.Agent.Entity.Ipc.IpcTypes.BitLockerKeyProtector,
                        RequestObject = "BitlockerRecoveryRemoval",
                    }).ConfigureAwait(false);
                }
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "BitLocker: Error saving StaticRecoveryKey");
            }
        }
    }
}
