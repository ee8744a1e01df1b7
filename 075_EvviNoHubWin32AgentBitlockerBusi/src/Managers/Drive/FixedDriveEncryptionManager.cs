/*
 * Applies BitLocker recovery-key, suspend and resume operations to each volume in the volume
 * provider's fixed-volume list, and hands whole-system encryption to the encrypt manager. Recovery
 * keys are added only when the encryption details mark the profile as enhanced and the
 * BitlockerEnhancementMode feature is on. A volume that already has an external-key protector
 * whose ID matches a stored user protector model is skipped. Each new protector ID is saved as a
 * user protector model, so the next call recognises that key. Suspend and resume visit every fixed
 * volume and report success only if every volume call returns 0.
 */
using VELVEREN.Win32.AgentHandler.Interrogator.Bitlocker;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Utilities.FeatureHelper;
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
    public class FixedDriveEncryptionManager : IDriveEncryptionManager
    {
        private readonly ILogger<FixedDriveEncryptionManager> logger;

        public FixedDriveEncryptionManager(
           IRecoveryKeyManager recoveryKeyManager,
           IDriveManagementObjectHelper driveManagementObjectHelper,
           IVolumeProvider volumeProvider,
           IProtectorModelManager protectorManager,
           IEncryptManager encryptManager,
           IFeatureHelper featureHelper,
           ILogger<FixedDriveEncryptionManager> logger)
        {
            Enforce.NotNull(recoveryKeyManager, nameof(recoveryKeyManager));
            Enforce.NotNull(driveManagementObjectHelper, nameof(driveManagementObjectHelper));
            Enforce.NotNull(volumeProvider, nameof(volumeProvider));
            Enforce.NotNull(protectorManager, nameof(protectorManager));
            Enforce.NotNull(encryptManager, nameof(encryptManager));
            Enforce.NotNull(featureHelper, nameof(featureHelper));

            RecoveryKeyManager = recoveryKeyManager;
            DriveManagementObjectHelper = driveManagementObjectHelper;
            VolumeProvider = volumeProvider;
            ProtectorManager = protectorManager;
            EncryptManager = encryptManager;
            FeatureHelper = featureHelper;

            this.logger = logger;
        }

        private IRecoveryKeyManager RecoveryKeyManager { get; }
        private IDriveManagementObjectHelper DriveManagementObjectHelper { get; }
        private IVolumeProvider VolumeProvider { get; }
        private IProtectorModelManager ProtectorManager { get; }
        private IEncryptManager EncryptManager { get; }
        private IFeatureHelper FeatureHelper { get; }

        /// <summary>
        /// Maps each fixed volume to the protector ID of a newly added recovery key, or to an empty
        /// string when a matching key was kept. Returns an empty map when the gate below is closed.
        /// Returns null when any add fails or an exception is thrown, which discards the entries
        /// collected so far.
        /// </summary>
        public async Task<Dictionary<IEncryptableVolume, string>> AddRecoveryKeyAsync(EncryptionDetails encryptionDetails)
        {
            var fixedDriveRecoveryData = new Dictionary<IEncryptableVolume, string>();

            try
            {
                bool isBitlockerEnhancementMode =
                    await FeatureHelper.IsFeatureEnabledAsync("BitlockerEnhancementMode").ConfigureAwait(false);

                // Both conditions must hold. If either is false, no volume is touched and the
                // empty map is returned, which a caller sees as success rather than as null.
                if (encryptionDetails.IsBitlockerProfileEnhanced && isBitlockerEnhancementMode)
                {
                    // The volume sequence is materialised once, so the logged count matches the
                    // volumes the loop visits.
                    var fixedVolumes = VolumeProvider.FixedVolumes.ToList();
                    logger.LogDebug("Adding recovery key to fixed drives. managementObjectList FixedVolumes Count={fixedVolumes}", fixedVolumes.Count);
                    foreach (IEncryptableVolume volumeInstance in fixedVolumes)
                    {
                        // Get the Protector Ids for the stored User Modified Recovery Key Protector Models
                        var storedUserProtectors = await ProtectorManager.GetStoredProtectorModelsAsync(BitlockerProtectorStatus.User);
                        // The stored IDs are re-read for each volume, so a protector saved for an
                        // earlier volume in this loop is already in the set checked for later
                        // ones. A null result leaves the IDs null, and the check below then treats
                        // the volume as having no match.
                        IEnumerable<string> storedUserProtectorIds = storedUserProtectors?.Select(v => v.ProtectorId);
                        
                        // Check If KeyProtector with Protector Type 3 (External Key Protector / Recovery Key) is present in Fixed Drive.
                        // If yes, find all the Recovery Keys which are equal to the Recovery Key Protector Model stored, if they are equal
                        // Stop further processing to Add a new Recovery Key 
                        if (DriveManagementObjectHelper.IsKeyProtectorAvailable(volumeInstance, ProtectorType.ExternalKey) &&
                            (storedUserProtectorIds != null && DriveManagementObjectHelper.GetSpecifiedKeyProtectors(
                            volumeInstance, ProtectorType.ExternalKey).Any(key => storedUserProtectorIds.Contains(key))))
                        {
                            logger.LogDebug($"Skipping to add recovery key for the fixed drive {{driveLetter}} as it is already present.", volumeInstance.DriveLetter);
                            fixedDriveRecoveryData.Add(volumeInstance, string.Empty);
                            continue;
                        }

                        // An empty string is passed as the key argument, whereas the OS drive
                        // manager passes the cached recovery key here.
                        string protectorId = RecoveryKeyManager.AddRecoveryKey(volumeInstance, String.Empty);
                        // A null, empty or empty-GUID ID counts as failure and the whole call
                        // returns null. Nothing here removes the keys or saved models already
                        // created for earlier volumes in the loop.
                        if (protectorId.IsNullOrEmptyOrEmptyGuid())
                        {
                            logger.LogError("Failed to add recovery key for fixed Drive {driveLetter}", volumeInstance.DriveLetter);
                            return null;
                        }

                        // Saving the ID as a user protector model is what lets the skip check
                        // above match this volume on a later call.
                        await ProtectorManager.SaveUserBitlockerProtectorModelAsync(protectorId);
                        fixedDriveRecoveryData.Add(volumeInstance, protectorId);
                        logger.LogDebug("AddRecoveryKeyAsync fixed drive={drive}", volumeInstance.DriveLetter);
                    }
                }

                logger.LogDebug("Added recovery key to fixed drives. fixedDriveRecoveryData Count={count}", fixedDriveRecoveryData.Count);
                return fixedDriveRecoveryData;
            }
            catch (Exception ex)
            {
                // Any exception, including one from the feature check or the protector manager,
                // ends up as a null result.
                logger.LogError(ex, "Failed to add recovery key for fixed Drive");
            }

            return null;
        }

        /// <summary>
        /// Passes false and the full details to the encrypt manager's complete-system path; no
        /// fixed-volume filtering happens in this method.
        /// </summary>
        public async Task EncryptAsync(EncryptionDetails encryptionDetails)
        {
            await EncryptManager.EncryptCompleteSystemAsync(false, encryptionDetails);
        }

        /// <summary>
        /// Disables the key protectors on every fixed volume, passing rebootCount through to each
        /// call. Returns true only if every call returns 0, true when there are no fixed volumes,
        /// and false on any exception.
        /// </summary>
        public bool Suspend(uint rebootCount)
        {
            try
            {
                List<IEncryptableVolume> managementObjects = VolumeProvider.FixedVolumes.ToList();
                // Having no fixed volumes means there is nothing to suspend, and this is reported
                // as success.
                if (managementObjects?.Count == 0)
                    return true;

                bool status = true;
                // Begin suspending bitlocker on fixed drives
                foreach (IEncryptableVolume managementObject in managementObjects ?? Enumerable.Empty<IEncryptableVolume>())
                {
                    // A null or empty drive letter is logged as a fixed placeholder text so the
                    // message still names the volume case.
                    string driveLetter = managementObject.DriveLetter;
                    logger.LogDebug("Suspending Bitlocker Encryption for volume : {driveLetter}",
                                    string.IsNullOrEmpty(driveLetter)
                                        ? "Drive_Name_Not_Found"
                                        : driveLetter);

                    uint returnCode = managementObject.DisableKeyProtectors(rebootCount);
                    logger.LogInformation("MMI call Result. MethodName:DisableKeyProtectors; ReturnValue:{ReturnValue}; DisableCount:{DisableCount}", returnCode, rebootCount);
                    if (returnCode != 0)
                    {
                        logger.LogError("Failed to Suspend BitLocker Encryption for Volume : {driveLetter}",
                                        string.IsNullOrEmpty(driveLetter)
                                            ? "Drive_Name_Not_Found"
                                            : driveLetter);
                    }

                    // A failure does not stop the loop, so every volume is attempted. The &= keeps
                    // status false once any volume fails: return codes 0, 5, 0 give false.
                    status &= returnCode == 0;
                }

                return status;
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to Suspend BitLocker Encryption on Fixed drives.");
            }

            return false;
        }

        /// <summary>
        /// Mirrors Suspend with EnableKeyProtectors: true only if every fixed volume returns 0,
        /// true for an empty list, false on any exception.
        /// </summary>
        public bool Resume()
        {
            try
            {
                List<IEncryptableVolume> managementObjects = VolumeProvider.FixedVolumes.ToList();
                if (managementObjects?.Count == 0)
                    return true;
                bool status = true;
                // Begin resuming bitlocker on fixed drives
                foreach (IEncryptableVolume managementObject in managementObjects ?? Enumerable.Empty<IEncryptableVolume>())
                {
                    string driveLetter = managementObject.DriveLetter;
                    logger.LogDebug("Resuming BitLocker Encryption for volume : {driveLetter}",
                                    string.IsNullOrEmpty(driveLetter)
                                        ? "Drive_Name_Not_Found"
                                        : driveLetter);

                    uint returnCode = managementObject.EnableKeyProtectors();
                    logger.LogInformation("MMI call Result. MethodName:EnableKeyProtectors; ReturnValue:{ReturnValue}", returnCode);
                    if (returnCode != 0)
                    {
                        logger.LogError("Failed to Resume BitLocker Encryption for Volume : {driveLetter}",
                                        string.IsNullOrEmpty(driveLetter)
                                            ? "Drive_Name_Not_Found"
                                            : driveLetter);
                    }

                    // As in Suspend, the remaining volumes are still resumed after one fails, and
                    // the overall result stays false.
                    status &= returnCode == 0;
                }

                return status;
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to Resume BitLocker Encryption on fixed drives ");
            }

            return false;
        }

    }
}
