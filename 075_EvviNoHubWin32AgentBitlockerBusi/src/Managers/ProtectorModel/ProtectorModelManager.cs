/*
 * Keeps the agent's stored records of BitLocker passphrase protectors through
 * IBitLockerProtectorProvider, with reads by status, removals by id, by list or of all, and saves
 * of new Active records stamped with the injected clock's UTC time. Removing everything is allowed
 * only when every encryptable volume reads below 1 percent encrypted, and it then also clears the
 * BitLocker registry settings through the policy manager.
 */
using VELVEREN.Win32.AgentHandler.Interrogator.Bitlocker;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.Common;
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.ProtectorModel
{
    public class ProtectorModelManager : IProtectorModelManager
    {
        private readonly ILogger<ProtectorModelManager> logger;
        /// <summary>
        /// Source of the UTC time written to GenerationTime by both save methods.
        /// </summary>
        private readonly IDateTimeProvider dateTimeProvider;

        public ProtectorModelManager(IBitLockerProtectorProvider bitLockerProtectorProvider, IVolumeProvider volumeProvider, IDriveManagementObjectHelper driveManagementObjectHelper, Policy.IPolicyManager policyManager, ILogger<ProtectorModelManager> logger, IDateTimeProvider dateTimeProvider)
        {
            BitLockerProtectorProvider = bitLockerProtectorProvider;
            VolumeProvider = volumeProvider;
            DriveManagementObjectHelper = driveManagementObjectHelper;
            PolicyManager = policyManager;
            this.logger = logger;
            this.dateTimeProvider = dateTimeProvider;
        }

        private IBitLockerProtectorProvider BitLockerProtectorProvider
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
        private Policy.IPolicyManager PolicyManager
        {
            get;
        }

        /// <inheritdoc/>
        public async Task<List<BitLockerProtectorModel>> GetStoredProtectorModelsAsync(BitlockerProtectorStatus status)
        {
            return await BitLockerProtectorProvider.GetBitLockerProtectorModelAsync(status);
        }

        /// <inheritdoc/>
        public async Task<bool> RemoveStoredProtectorModelsAsync(List<BitLockerProtectorModel> storedRecoveryKeys)
        {
            // Removal stops at the first failed id and returns false, and records removed before
            // that stay removed. An empty list also returns false, because the flag keeps its
            // starting value.
            bool isRemoveFromDBSuccessfull = false;
            foreach (var bitLockerDetails in storedRecoveryKeys)
            {
                isRemoveFromDBSuccessfull = await BitLockerProtectorProvider.RemoveProtectorForIdAsync(bitLockerDetails.ProtectorId);
                if (!isRemoveFromDBSuccessfull)
                {
                    return false;
                }
            }

            return isRemoveFromDBSuccessfull;
        }

        /// <inheritdoc/>
        public async Task<bool> RemoveProtectorForIdAsync(string protectorId)
        {
            var result = await BitLockerProtectorProvider.RemoveProtectorForIdAsync(protectorId);
            logger.LogDebug("Removing Static Recovery Key Status - {status} for ProtectorId - {protectorId}", result, protectorId);
            return result;
        }

        /// <inheritdoc/>
        public async Task<bool> RemoveAllStoredProtectorsAsync()
        {
            // The volume list is copied once and every volume is checked before anything is
            // deleted. For example, a reading of 99 gives 99 / 100 = 0 and passes, while 100 gives
            // 1 and blocks.
            foreach (var volume in VolumeProvider.EncryptableVolumes.ToList())
            {
                var encryptionStatus = DriveManagementObjectHelper.GetEncryptionPercentage(volume);
                // Same rule as rotation clean-up: the percentage is in hundredths, so any volume
                // at 1 percent or more stops the removal.
                if (encryptionStatus / 100 != 0)
                {
                    return false;
                }
            }

            // Reached only when no volume blocked. The registry clean-up below runs whatever the
            // store reports, and only the store's result is returned.
            var result = await BitLockerProtectorProvider.RemoveAllProtectorsAsync();
            logger.LogDebug("Removing All Recovery Key Protectors Status - {status}", result);

            PolicyManager.CleanUpAllRegistrySettings();
            logger.LogDebug("Removing all registry settings for bitlocker");

            return result;
        }

        /// <inheritdoc/>
		public async Task<bool> SaveUserBitlockerProtectorModelAsync(string protectorId)
		{
			// A null or empty id returns false without calling the store.
			bool isSaveToDBSuccess = false;
			if (!string.IsNullOrEmpty(protectorId))
			{
                logger.LogDebug("Saving Bitlocker User Protector Model");
                // User protectors are stored as Active passphrase records with grace and rotation
                // periods of 0. GenerationTime is formatted with the invariant culture, and the
                // trailing Z is written as a literal character.
                isSaveToDBSuccess = await BitLockerProtectorProvider.SaveBitLockerProtectorAsync(new BitLockerProtectorModel()
                {
                    ProtectorId = protectorId,
                    GracePeriod = 0,
                    RotationPeriod = 0,
                    Type = ProtectorType.Passphrase.ToString(),
                    Status = BitlockerProtectorStatus.Active.ToString(),
                    GenerationTime = $@"{dateTimeProvider.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture)}",
                });

                // A failure here is logged at error level, while the active-key save below logs
                // its failure only at debug level.
                if (!isSaveToDBSuccess)
				{
					logger.LogError("DB_Store for recovery key failed: BitLockerdetails- ProtectorId: {protectorId}", protectorId);
				}
			}

			return isSaveToDBSuccess;
		}

		/// <inheritdoc/>
        public async Task<bool> SaveActiveBitlockerProtectorModelAsync(string protectorId, int gracePeriod, int rotationPeriod)
		{
			// Same record shape as the user save, except that the caller's grace and rotation
			// periods are stored; a null or empty id returns false with no store call.
			bool isSaveToDBSuccess = false;
			if (!string.IsNullOrEmpty(protectorId))
			{
				isSaveToDBSuccess = await BitLockerProtectorProvider.SaveBitLockerProtectorAsync(new BitLockerProtectorModel()
				{
					ProtectorId = protectorId,
					GracePeriod = gracePeriod,
					RotationPeriod = rotationPeriod,
					Type = ProtectorType.Passphrase.ToString(),
					Status = BitlockerProtectorStatus.Active.ToString(),
					GenerationTime = $@"{dateTimeProvider.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture)}",
				});
				logger.LogDebug("Bitlocker: Save Static Recovery Key Status - {success} for ProtectorId - {protectorId}", isSaveToDBSuccess, protectorId);

				if (!isSaveToDBSuccess)
				{
					logger.LogDebug("DB_Store failed: BitLockerdetails-StaticRecoveryKey for Protector Id - {protectorId}", protectorId);
				}
			}
			return isSaveToDBSuccess;
		}
	}
}
