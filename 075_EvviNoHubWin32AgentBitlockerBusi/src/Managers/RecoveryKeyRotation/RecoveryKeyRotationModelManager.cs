/*
 * Keeps the agent's stored recovery key rotation records through
 * IBitLockerRecoveryKeyRotationProvider; each record pairs a new protector id with a used
 * protector id, together with an escrow status and timestamps. Reads pass straight through by one
 * status, by a list of statuses, by new id or by used id. Saving needs both ids, while updating
 * loads the record by new id, changes its status and LastUpdatedAt, and writes it back through the
 * same save call. Removing all records is refused while any encryptable volume reads 1 percent or
 * more encrypted.
 */
using VELVEREN.Win32.AgentHandler.Interrogator.Bitlocker;
using EvviNo.Hub.Device.Management.Models;
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.RecoveryKeyRotation
{
    public class RecoveryKeyRotationModelManager : IRecoveryKeyRotationModelManager
    {
        private readonly ILogger<RecoveryKeyRotationModelManager> logger;

        public RecoveryKeyRotationModelManager(IBitLockerRecoveryKeyRotationProvider bitLockerRecoveryKeyRotationProvider, IVolumeProvider volumeProvider, IDriveManagementObjectHelper driveManagementObjectHelper, ILogger<RecoveryKeyRotationModelManager> logger)
        {
            BitLockerRecoveryKeyRotationProvider = bitLockerRecoveryKeyRotationProvider;
            VolumeProvider = volumeProvider;
            DriveManagementObjectHelper = driveManagementObjectHelper;
            this.logger = logger;
        }

        private IBitLockerRecoveryKeyRotationProvider BitLockerRecoveryKeyRotationProvider
        {
            get;
        }

        private IVolumeProvider VolumeProvider
        {
            get;
        }
        private IDriveManagementObjectHelper DriveManagementObjectHelper
        {
            get;
        }

        /// <inheritdoc/>
        public async Task<ICollection<BitLockerRecoveryKeyRotationModel>> GetStoredRecoveryKeyRotationModelsAsync(BitLockerRecoveryKeyRotationStatus status)
        {
            // Single-status overload; the next overload takes a list of statuses and is likewise
            // passed through unchanged.
            return await BitLockerRecoveryKeyRotationProvider.GetBitLockerRecoveryKeyRotationModelAsync(status).ConfigureAwait(false);
        }
        /// <inheritdoc/>
        public async Task<ICollection<BitLockerRecoveryKeyRotationModel>> GetStoredRecoveryKeyRotationModelsAsync(List<BitLockerRecoveryKeyRotationStatus> statuses)
        {
            return await BitLockerRecoveryKeyRotationProvider.GetBitLockerRecoveryKeyRotationModelAsync(statuses).ConfigureAwait(false);
        }

        /// <inheritdoc/>
        public async Task<ICollection<BitLockerRecoveryKeyRotationModel>> GetAllStoredRecoveryKeyRotationModelsAsync()
        {
            return await BitLockerRecoveryKeyRotationProvider.GetAllBitLockerRecoveryKeyRotationModelAsync().ConfigureAwait(false);
        }

        /// <inheritdoc/>
        public async Task<BitLockerRecoveryKeyRotationModel> GetStoredRecoveryKeyRotationModelByNewProtectorIdAsync(string newProtectorId)
        {
            // Looks up by the new protector id; the method below looks up by the used protector id
            // instead.
            return await BitLockerRecoveryKeyRotationProvider.GetBitLockerRecoveryKeyRotationModelForIdAsync(newProtectorId).ConfigureAwait(false);
        }

        /// <inheritdoc/>
        public async Task<BitLockerRecoveryKeyRotationModel> GetStoredRecoveryKeyRotationModelByUsedProtectorIdAsync(string usedProtectorId)
        {
            return await BitLockerRecoveryKeyRotationProvider.GetBitLockerRecoveryKeyRotationModelForUsedIdAsync(usedProtectorId).ConfigureAwait(false);
        }

        /// <inheritdoc/>
        public async Task<bool> RemoveBitLockerRecoveryKeyRotationModelForIdAsync(string newProtectorId)
        {
            // Logged at information level together with the result, whether or not the removal
            // succeeded.
            var isRemoveFromDBSuccessfull = await BitLockerRecoveryKeyRotationProvider.RemoveRecoveryKeyRotationForIdAsync(newProtectorId).ConfigureAwait(false);
            logger.LogInformation("Removing BitLocker RecoveryKey Rotation Status - {status} for newProtectorId - {newProtectorId}", isRemoveFromDBSuccessfull, newProtectorId);
            return isRemoveFromDBSuccessfull;
        }

        /// <inheritdoc/>
        public async Task<bool> RemoveAllStoredBitLockerRecoveryKeyRotationModelAsync()
        {
            // The volume list is copied once and every volume is checked before the store is
            // touched, so a refused call removes nothing.
            foreach (var volume in VolumeProvider.EncryptableVolumes.ToList())
            {
                var encryptionStatus = DriveManagementObjectHelper.GetEncryptionPercentage(volume);

                // The percentage comes in hundredths of a percent (50 percent reads 5000), so any
                // volume at 1 percent or more, fully or partly encrypted, blocks the clean-up. With
                // no encryptable volumes the records are always removed.
                if (encryptionStatus / 100 != 0)
                {
                    return false;
                }
            }

            // Reached only when every volume reports 0 percent. The result of the store is
            // returned as it stands.
            var isRemoveFromDBSuccessfull = await BitLockerRecoveryKeyRotationProvider.RemoveAllRecoveryKeyRotationsAsync();
            logger.LogDebug("Removing All Recovery Key Rotation {status}", isRemoveFromDBSuccessfull);
            return isRemoveFromDBSuccessfull;
        }

        /// <inheritdoc/>
        public async Task<bool> SaveActiveBitLockerRecoveryKeyRotationModelAsync(string newProtectorId, string usedProtectorId, string volumeDrive, DateTimeOffset eventLogTime, BitLockerRecoveryKeyRotationStatus escrowStatus)
        {
            bool isSaveToDBSuccessfull = false;
            // Both ids must be non-empty. The non-short-circuit & evaluates both checks, and if
            // either id is null or empty the method returns false without a store call.
            if (!string.IsNullOrEmpty(newProtectorId) & !string.IsNullOrEmpty(usedProtectorId))
            {
                // LastUpdatedAt takes DateTimeOffset.UtcNow directly, while EventLogTime and the
                // escrow status come from the caller.
                isSaveToDBSuccessfull = await BitLockerRecoveryKeyRotationProvider.SaveBitLockerRecoveryKeyRotationAsync(new BitLockerRecoveryKeyRotationModel
                {
                    NewProtectorId = newProtectorId,
                    UsedProtectorId = usedProtectorId,
                    EventLogTime = eventLogTime,
                    EscrowStatus = escrowStatus,
                    LastUpdatedAt = DateTimeOffset.UtcNow
                }).ConfigureAwait(false);
                logger.LogDebug("Bitlocker: Save BitLocker RecoveryKey Rotation {status} for {newProtectorId}", isSaveToDBSuccessfull, newProtectorId);
            }
            return isSaveToDBSuccessfull;
        }

        /// <inheritdoc/>
        public async Task<bool> UpdateActiveBitLockerRecoveryKeyRotationModelAsync(string newProtectorId, BitLockerRecoveryKeyRotationStatus escrowStatus)
        {
            bool isSaveToDBSuccessfull = false;
            // A null or empty id returns false without reading or saving.
            if (!string.IsNullOrEmpty(newProtectorId))
            {
                // The record is read by new protector id, changed in place, and handed to the same
                // save method that stores new records.
                var activeModel = await BitLockerRecoveryKeyRotationProvider.GetBitLockerRecoveryKeyRotationModelForIdAsync(newProtectorId).ConfigureAwait(false);
                // Only LastUpdatedAt and EscrowStatus change; both ids and EventLogTime keep the
                // values that were read.
                activeModel.LastUpdatedAt = DateTimeOffset.UtcNow;
                activeModel.EscrowStatus = escrowStatus;
                isSaveToDBSuccessfull = await BitLockerRecoveryKeyRotationProvider.SaveBitLockerRecoveryKeyRotationAsync(activeModel).ConfigureAwait(false);
                logger.LogDebug("Bitlocker: Update BitLocker RecoveryKey Rotation {status} for {newProtectorId}", isSaveToDBSuccessfull, newProtectorId);
            }
            return isSaveToDBSuccessfull;
        }
    }
}
