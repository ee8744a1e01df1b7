/*
 * Drives the local side of recovery key rotation for BitLocker volumes. Before a rotation starts,
 * callers can check that rotation is enabled in the encryption profile and that the used protector
 * is hub-managed and not already part of a rotation record. Adding a rotation creates a new
 * recovery key on the volume, stores it as a protector model and records a rotation model with
 * Active status, undoing earlier steps when a later one fails. Deleting runs once the server
 * reports new keys: it removes the used key from the volume and advances the records, serialized
 * by a semaphore.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VELVEREN.Win32.AgentHandler.Interrogator.Bitlocker;
using Core.Model;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.ProtectorModel;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.RecoveryKey;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.RecoveryKeyRotation;
using EvviNo.Hub.Common.Extensions;


namespace EvviNo.Hub.Win32Agent.Bitlocker.Business.Helper
{
    public class SurkHelper : ISurkHelper
    {
        private readonly IDriveDetailsProvider driveDetailsProvider;

        private readonly IDriveManagementObjectHelper driveManagementObjectHelper;

        private readonly IEncryptHelper encryptHelper;

        private readonly IRecoveryKeyRotationModelManager recoveryKeyRotationModelManager;

        private readonly IProtectorModelManager protectorManager;

        private readonly IRecoveryKeyManager recoveryKeyManager;

        private readonly ILogger<SurkHelper> logger;

        /// <summary>
        /// Allows one DeleteRecoveryKeysAsync run at a time, so two callers cannot remove keys or
        /// update the same rotation records at once.
        /// </summary>
        private readonly SemaphoreSlim deleteSemaphore = new SemaphoreSlim(1, 1);

        public SurkHelper(IProtectorModelManager protectorManager,
            IRecoveryKeyRotationModelManager recoveryKeyRotationModelManager,
            IEncryptHelper encryptHelper,
            IDriveManagementObjectHelper driveManagementObjectHelper,
            IRecoveryKeyManager recoveryKeyManager,
            IDriveDetailsProvider driveDetailsProvider,
            ILogger<SurkHelper> logger)
        {
            this.protectorManager = protectorManager;
            this.recoveryKeyRotationModelManager = recoveryKeyRotationModelManager;
            this.encryptHelper = encryptHelper;
            this.driveManagementObjectHelper = driveManagementObjectHelper;
            this.recoveryKeyManager = recoveryKeyManager;
            this.driveDetailsProvider = driveDetailsProvider;
            this.logger = logger;
        }

        public async Task<bool> IsSurkEnabledAsync()
        {
            var profile = await encryptHelper.GetEncryptionProfileEntityAsync().ConfigureAwait(false);
            // A missing profile, missing encryption details or a null flag all give false.
            return profile?.EncryptionDetails?.AllowRecoveryKeyRotation ?? false;
        }

        /// <summary>
        /// The checks run in order and the first one that fails returns false. They fail when the
        /// ID is already recorded as a used protector in any rotation, when it is the new protector
        /// of a rotation not yet Removed, or when it is not among the stored Active protectors
        /// (compared without case). A new protector whose rotation has reached Removed can
        /// therefore start a rotation of its own.
        /// </summary>
        public async Task<bool> CanProceedWithSurkAsync(string protectorId)
        {
            if (await recoveryKeyRotationModelManager.GetStoredRecoveryKeyRotationModelByUsedProtectorIdAsync(protectorId).ConfigureAwait(false) != null) // if usedProtectorId exists in db records
            {
                logger.LogInformation(
                    "Cannot proceed with SURK flow. Recovery Key rotation for this {protectorId} is already in progress.",
                    protectorId);
                return false;
            }

            var newIDRecord = await recoveryKeyRotationModelManager.GetStoredRecoveryKeyRotationModelByNewProtectorIdAsync(protectorId).ConfigureAwait(false);
            if (newIDRecord != null && newIDRecord.EscrowStatus != BitLockerRecoveryKeyRotationStatus.Removed)
            {
                logger.LogInformation(
                    "Cannot proceed with SURK flow. Recovery Key rotation for this {newProtectorId} is in progress.",
                    protectorId);
                return false;
            }

            var newProtectors = await protectorManager.GetStoredProtectorModelsAsync(BitlockerProtectorStatus.Active).ConfigureAwait(false);
            var ret = newProtectors != null && newProtectors.Any(userKey => string.Equals(userKey.ProtectorId, protectorId, StringComparison.OrdinalIgnoreCase));
            if (!ret)
            {
                logger.LogInformation("Cannot proceed with SURK flow. Recovery Key for {protectorId} is not Hub Managed.", protectorId);
            }
            return ret;
        }

        public async Task<bool> CheckForPendingSurkKeysAsync()
        {
            var bitLockerRecoveryKeyRotationModels = await recoveryKeyRotationModelManager.GetStoredRecoveryKeyRotationModelsAsync(new List<BitLockerRecoveryKeyRotationStatus>
            {
                BitLockerRecoveryKeyRotationStatus.Active,
                BitLockerRecoveryKeyRotationStatus.NewKeyAdded
            }).ConfigureAwait(false);
            // A null list compares as false, so both null and empty mean nothing is pending.
            return bitLockerRecoveryKeyRotationModels?.Count > 0;
        }

        /// <summary>
        /// The steps run in this order so that each failure can undo what came before. A failed
        /// protector save removes the key from the volume, and a failed rotation save removes both
        /// the key and the protector record. The drive letter must match an encryptable volume
        /// exactly, or nothing is added.
        /// </summary>
        public async Task<bool> AddProtectorsForSurkAsync(string driveLetter, string usedProtectorId, DateTimeOffset eventCreationTime)
        {
            var volumeInstance = driveDetailsProvider.GetEncryptableVolumes().FirstOrDefault(v => v.DriveLetter == driveLetter);
            if (volumeInstance == null)
            {
                logger.LogError("Cannot find volume instance");
                return false;
            }

            // A result that the IsNullOrEmptyOrEmptyGuid check rejects counts as a failed add, and
            // at that point nothing has been stored yet.
            var protectorId = recoveryKeyManager.AddRecoveryKey(volumeInstance);

            if (protectorId.IsNullOrEmptyOrEmptyGuid())
            {
                logger.LogError("Failed to add recovery key for {driveLetter}", volumeInstance.DriveLetter);
                return false;
            }

            if (await protectorManager.SaveUserBitlockerProtectorModelAsync(protectorId).ConfigureAwait(false) == false)
            {
                logger.LogError("Failed to add {protectorId} to database. Removing recovery key.", protectorId);
                recoveryKeyManager.RemoveRecoveryKey(volumeInstance, protectorId);
                return false;
            }

            // The rotation record links the new protector to the used one, the drive and the event
            // time, and starts at Active.
            if (await this.recoveryKeyRotationModelManager.SaveActiveBitLockerRecoveryKeyRotationModelAsync(protectorId, usedProtectorId, volumeInstance.DriveLetter, eventCreationTime, BitLockerRecoveryKeyRotationStatus.Active).ConfigureAwait(false) == false)
            {
                logger.LogError("DB saved operation failed, reverting the recovery key which was just added.");
                recoveryKeyManager.RemoveRecoveryKey(volumeInstance, protectorId);
                await protectorManager.RemoveProtectorForIdAsync(protectorId).ConfigureAwait(false);
                return false;
            }

            logger.LogError("Recovery key successfully added for {driveLetter} - {protectorId}", volumeInstance.DriveLetter, protectorId);
            return true;
        }

        /// <summary>
        /// Returns true when at least one used key was removed from a volume during this run;
        /// updates that only set Removed do not set it. With no Active or NewKeyAdded records it
        /// returns false right away, and the finally block still releases the semaphore.
        /// </summary>
        public async Task<bool> DeleteRecoveryKeysAsync(IEnumerable<string> serverKeyProtectors)
        {
            var retValue = false;

            // The wait comes before the try, so the finally block releases only a slot that was
            // actually taken.
            await deleteSemaphore.WaitAsync().ConfigureAwait(false);

            try
            {
                var bitlockerRecoveryKeyRotationModels = await recoveryKeyRotationModelManager.GetStoredRecoveryKeyRotationModelsAsync(new List<BitLockerRecoveryKeyRotationStatus>
            {
                BitLockerRecoveryKeyRotationStatus.Active,
                BitLockerRecoveryKeyRotationStatus.NewKeyAdded
            }).ConfigureAwait(false);

                if (bitlockerRecoveryKeyRotationModels == null || bitlockerRecoveryKeyRotationModels.Count == 0)
                {
                    logger.LogDebug("No escrow in progress records to delete.");
                    return retValue;
                }

                logger.LogDebug("Deleting {count} escrow in progress records", bitlockerRecoveryKeyRotationModels.Count);
                // Every volume is matched against every model. A model whose used key is not on the
                // volume holding its new key goes to the else branch and is set to Removed.
                foreach (var volumeInstance in this.driveDetailsProvider.GetEncryptableVolumes())
                {
                    // Only numerical password protectors are compared, so a volume with none of
                    // them sends no model through either branch.
                    string[] numericProtectorIds = driveManagementObjectHelper.GetSpecifiedKeyProtectors(volumeInstance, ProtectorType.NumericalPassword);
                    // Only records whose new protector ID appears in the server list (compared
                    // without case) are handled, and that list is enumerated again for each
                    // volume.
                    foreach (var bitlockerRecoveryKeyRotationModel in
                        bitlockerRecoveryKeyRotationModels.Where(
                            model => serverKeyProtectors.Contains(model.NewProtectorId, StringComparer.InvariantCultureIgnoreCase)))
                    {
                        // Example: take a record with used ID A and new ID B. On a volume listing
                        // both A and B, A is deleted and the record moves to NewKeyAdded. On a
                        // volume listing only B, the record is set to Removed and nothing is
                        // deleted.
                        if (numericProtectorIds.Contains(bitlockerRecoveryKeyRotationModel.UsedProtectorId, StringComparer.InvariantCultureIgnoreCase))
                        {
                            retValue |= await this.DeleteProtectorAsync(volumeInstance, bitlockerRecoveryKeyRotationModel).ConfigureAwait(false);
                        }
                        else if (numericProtectorIds.Contains(bitlockerRecoveryKeyRotationModel.NewProtectorId, StringComparer.InvariantCultureIgnoreCase))
                        {
                            await this.UpdateProtectorsFromDatabaseAsync(volumeInstance, bitlockerRecoveryKeyRotationModel, BitLockerRecoveryKeyRotationStatus.Removed).ConfigureAwait(false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception stops the loop but keeps whatever retValue was gathered so far.
                logger.LogError(ex, nameof(this.DeleteRecoveryKeysAsync));
            }
            finally
            {
                deleteSemaphore.Release();
            }

            return retValue;
        }

        public string GetDriveLetterFromVolumeByProtectorID(string protectorID)
        {
            return driveDetailsProvider.GetDriveLetterFromVolumeByProtectorID(protectorID);
        }

        /// <summary>
        /// Exceptions are logged and swallowed, so a caller cannot tell whether the cache or
        /// database updates happened.
        /// </summary>
        private async Task UpdateProtectorsFromDatabaseAsync(IEncryptableVolume volumeInstance, BitLockerRecoveryKeyRotationModel bitlockerRecoveryKeyRotationModel, BitLockerRecoveryKeyRotationStatus escrowStatus)
        {
            try
            {
                if (volumeInstance.VolumeType == 0)//os drive protector cache are tagged by recovery key(GUID) rather than protectorID(numerical password)
                {
                    logger.LogDebug("Update OS recovery key in cache with {newProtectorId}", bitlockerRecoveryKeyRotationModel.NewProtectorId);
                    // The key is read from the volume by the new protector ID and added to the
                    // cache before the database records change.
                    var recoveryKey = recoveryKeyManager.GetRecoveryKey(volumeInstance, bitlockerRecoveryKeyRotationModel.NewProtectorId);
                    await recoveryKeyManager.AddRecoveryKeyToCacheAsync(recoveryKey).ConfigureAwait(false);
                }

                logger.LogDebug("Remove {usedProtectorId}, Update {newProtectorId} with {escrowStatus}", bitlockerRecoveryKeyRotationModel.UsedProtectorId, bitlockerRecoveryKeyRotationModel.NewProtectorId, escrowStatus.ToString());
                // The used protector record is removed before the rotation record keyed by the new
                // protector gets the given status.
                await protectorManager.RemoveProtectorForIdAsync(bitlockerRecoveryKeyRotationModel.UsedProtectorId).ConfigureAwait(false);
                await recoveryKeyRotationModelManager.UpdateActiveBitLockerRecoveryKeyRotationModelAsync(bitlockerRecoveryKeyRotationModel.NewProtectorId, escrowStatus).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(this.UpdateProtectorsFromDatabaseAsync));
            }
        }

        /// <summary>
        /// Returns the result of removing the used key from the volume. The database is updated
        /// only when the removal succeeded, and an exception gives false.
        /// </summary>
        private async Task<bool> DeleteProtectorAsync(IEncryptableVolume volumeInstance, BitLockerRecoveryKeyRotationModel bitlockerRecoveryKeyRotationModel)
        {
            try
            {
                logger.LogDebug("Deleting {usedProtectorId}", bitlockerRecoveryKeyRotationModel.UsedProtectorId);

                bool status = this.recoveryKeyManager.RemoveRecoveryKey(volumeInstance, bitlockerRecoveryKeyRotationModel.UsedProtectorId); //remove the recovery key from the volume

                if (status) //update the removal status in the database
                {
                    await UpdateProtectorsFromDatabaseAsync(volumeInstance, bitlockerRecoveryKeyRotationModel, BitLockerRecoveryKeyRotationStatus.NewKeyAdded).ConfigureAwait(false);
                }

                logger.LogDebug("Deleted protector with {status} for {drive}", status, volumeInstance.DriveLetter);
                return status; //returns true if we have successfully removed our record
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(this.DeleteProtectorAsync));
            }

            return false;
        }
    }
}
