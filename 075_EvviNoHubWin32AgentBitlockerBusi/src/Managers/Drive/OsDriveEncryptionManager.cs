/*
 * Handles the BitLocker recovery key, encryption, suspend and resume for the single
 * operating-system volume supplied by the volume provider. Adding a recovery key first looks on
 * the volume for an external-key protector whose ID matches a stored user protector model. If one
 * matches, that key is kept and is re-cached when the cache is empty. If none matches, the stale
 * stored models are removed and a new protector is added using the cached key. The recovery-key
 * cache and the stored protector models are shared state, read and updated through the recovery
 * key manager and the protector manager.
 */
using VELVEREN.Win32.AgentHandler.Interrogator.Bitlocker;
using VELVEREN.Win32.Agent.Entity;
using Core.Model;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.Encrypt;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.ProtectorModel;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.RecoveryKey;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Common.Extensions;

namespace EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.Drive
{
    public class OsDriveEncryptionManager : IDriveEncryptionManager
    {
        private readonly ILogger<OsDriveEncryptionManager> logger;

        public OsDriveEncryptionManager(
            IRecoveryKeyManager recoveryKeyManager,
            IVolumeProvider volumeProvider,
            IProtectorModelManager protectorManager,
            IEncryptManager encryptManager,
            ILogger<OsDriveEncryptionManager> logger)
        {
            RecoveryKeyManager = recoveryKeyManager;
            VolumeProvider = volumeProvider;
            ProtectorManager = protectorManager;
            EncryptManager = encryptManager;

            this.logger = logger;
        }

        private IRecoveryKeyManager RecoveryKeyManager { get; }
        private IVolumeProvider VolumeProvider { get; }
        private IProtectorModelManager ProtectorManager { get; }
        private IEncryptManager EncryptManager { get; }

        /// <summary>
        /// Returns a one-entry map for the OS volume. The value is an empty string when an existing
        /// matching key is kept or when a cached key was used for the new protector; otherwise it
        /// is the new protector ID. Returns null when the add fails or an exception is thrown.
        /// </summary>
        public async Task<Dictionary<IEncryptableVolume, string>> AddRecoveryKeyAsync(EncryptionDetails encryptionDetails)
        {
            var systemDriveRecoveryData = new Dictionary<IEncryptableVolume, string>();

            try
            {
                IEncryptableVolume volumeInstance = VolumeProvider.OperatingSystemVolume;

                // Get the Protector Ids for the stored User Modified Recovery Key Protector Models
                var storedUserRecoveryKeys = await ProtectorManager.GetStoredProtectorModelsAsync(BitlockerProtectorStatus.User).ConfigureAwait(false);

                // With no stored user models, the search is skipped and a new protector is added
                // straight away.
                if (storedUserRecoveryKeys.Any())
                {
                    // First check if the user-modified (on-prem) recovery key is present on the system.
                    logger.LogDebug("Verifying user recovery key on the system.");
                    (uint returnStatus, string[] systemRecoveryKeyIds) = volumeInstance.GetKeyProtectors((uint)ProtectorType.ExternalKey);
                    string systemRecoveryKeyProtectorIds = string.Join(", ", systemRecoveryKeyIds);
                    logger.LogInformation("MMI call Result. MethodName:GetKeyProtectors; ReturnValue:{ReturnValue}; KeyProtectorType:{KeyProtectorType}; VolumeKeyProtectorID:{VolumeKeyProtectorID}", returnStatus, (uint)ProtectorType.ExternalKey, systemRecoveryKeyProtectorIds);
                    // Find one with the matching Id in the stored set.
                    foreach (string systemRecoveryKeyId in systemRecoveryKeyIds)
                    {
                        // For example, volume IDs {X, Y} and stored models {Y} match on Y, so Y's
                        // key is kept and no protector is added.
                        BitLockerProtectorModel storedUserRecoveryKey = storedUserRecoveryKeys.FirstOrDefault(v => v.ProtectorId == systemRecoveryKeyId);
                        // If such a key is found, return it.
                        if (storedUserRecoveryKey != null)
                        {
                            // If Recovery Key not found in cache, re-create the Recovery Key using Helper API and save it in cache.
                            if (string.IsNullOrWhiteSpace(await RecoveryKeyManager.GetRecoveryKeyFromCacheAsync().ConfigureAwait(false)))
                            {
                                // The key text is read back from the volume through the matched
                                // stored protector ID.
                                string recoveryKey = RecoveryKeyManager.GetRecoveryKey(volumeInstance, storedUserRecoveryKey.ProtectorId);
                                await RecoveryKeyManager.AddRecoveryKeyToCacheAsync(recoveryKey).ConfigureAwait(false);
                            }

                            // The empty value tells the caller that an existing key was kept and
                            // no new protector was created.
                            systemDriveRecoveryData.Add(volumeInstance, string.Empty);
                            return systemDriveRecoveryData;
                        }
                    }
                    // Remove stored user-modified keys. They are outdated, and no larger exist on the system.
                    await ProtectorManager.RemoveStoredProtectorModelsAsync(storedUserRecoveryKeys).ConfigureAwait(false);
                }

                // If on-prem recovery key is not present on the system, then create the system (off-prem) recovery key
                // and return it.
                string recoveryKeyFromCache = await RecoveryKeyManager.GetRecoveryKeyFromCacheAsync();
                // The cached key, which may be null or empty, is handed to AddRecoveryKey for the
                // new protector.
                string protectorId = RecoveryKeyManager.AddRecoveryKey(volumeInstance, recoveryKeyFromCache);

                // On this failure path the stale stored models have already been removed, so the
                // next call starts with no stored user models.
                if (protectorId.IsNullOrEmptyOrEmptyGuid())
                {
                    logger.LogError("Failed to add recovery key for System drive.");
                    return null;
                }

                // When the cache was empty, the new protector's key is read back and cached before
                // the ID is saved, so the cache matches the volume's protector.
                if (string.IsNullOrWhiteSpace(recoveryKeyFromCache))
                {
                    // Get recovery key from current protector using helper and re-save to cache.
                    string recoveryKey = RecoveryKeyManager.GetRecoveryKey(volumeInstance, protectorId);
                    await RecoveryKeyManager.AddRecoveryKeyToCacheAsync(recoveryKey).ConfigureAwait(false);
                }

                if (!protectorId.IsNullOrEmptyOrEmptyGuid())
                {
                    // Only update bitlocker protector ID, if AddRecoveryKeyToCacheAsync step is successful.
                    await ProtectorManager.SaveUserBitlockerProtectorModelAsync(protectorId).ConfigureAwait(false);
                }

                // With an empty cache the value is the new protector ID, giving {OS volume: ID}.
                // With a cached key the value is an empty string.
                systemDriveRecoveryData.Add(volumeInstance, string.IsNullOrEmpty(recoveryKeyFromCache) ? protectorId : String.Empty);
                return systemDriveRecoveryData;
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to add recovery key for OS Drive");
            }

            return null;
        }

        /// <summary>
        /// The encrypt manager call runs synchronously, so the work is finished before the
        /// completed task is returned, and any exception reaches the caller directly rather than
        /// through the task.
        /// </summary>
        public Task EncryptAsync(EncryptionDetails encryptionDetails)
        {
            EncryptManager.EncryptSystemDriveAndDecryptOtherDrives(false, encryptionDetails);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Disables the key protectors on the OS volume only. Returns true only for return code 0,
        /// and false for any other code or an exception. Unlike the fixed-drive version, a nonzero
        /// code is logged only through the information line.
        /// </summary>
        public bool Suspend(uint rebootCount)
        {
            try
            {
                IEncryptableVolume managementObject = VolumeProvider.OperatingSystemVolume;

                string driveLetter = managementObject.DriveLetter;
                logger.LogDebug("Suspending BitLocker for OS volume : {driveLetter}",
                                string.IsNullOrEmpty(driveLetter)
                                    ? "Drive_Name_Not_Found"
                                    : driveLetter);

                uint returnCode = managementObject.DisableKeyProtectors(rebootCount);
                logger.LogInformation("MMI call Result. MethodName:DisableKeyProtectors; ReturnValue:{ReturnValue}; DisableCount:{DisableCount}", returnCode, rebootCount);

                return returnCode == 0;
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to Suspend BitLocker Encryption on OS drive ");
            }

            return false;
        }
        /// <summary>
        /// Re-enables the key protectors on the OS volume. Returns true only for return code 0, and
        /// false for any other code or an exception.
        /// </summary>
        public bool Resume()
        {
            try
            {
                IEncryptableVolume managementObject = VolumeProvider.OperatingSystemVolume;

                string driveLetter = managementObject.DriveLetter;
                logger.LogDebug("Resuming BitLocker for OS volume : {driveLetter}",
                                string.IsNullOrEmpty(driveLetter)
                                    ? "Drive_Name_Not_Found"
                                    : driveLetter);

                uint returnCode = managementObject.EnableKeyProtectors();
                logger.LogInformation("MMI call Result. MethodName:EnableKeyProtectors; ReturnValue:{ReturnValue}", returnCode);

                return returnCode == 0;

            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to Resume BitLocker Encryption on OS drive ");
            }
            return false;
        }
    }
}
