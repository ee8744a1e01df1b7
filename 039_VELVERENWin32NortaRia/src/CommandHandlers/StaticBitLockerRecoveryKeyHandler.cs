/*
 * Rotates a static BitLocker recovery key that arrives in an XML command payload.
 * ProcessCommandAsync parses the key and its generation timestamp, requires at least one existing
 * active protector record, reads the encryption type from a profile setting, and then has the
 * recovery key manager add the key either to every encryptable volume or only to the operating
 * system volume. The new protector IDs are saved as Active records that copy grace and rotation
 * periods from the first previously active record. Every previously active record is then re-saved
 * as PendingRemoval, and a BitlockerRecoveryRemoval request is delegated to the system process
 * over IPC. Each failure path returns a default ExecutionResult, and only a complete run sets the
 * Sucess status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.AgentHandler.Interrogator.Bitlocker;
using VELVEREN.Win32.NortaRia.Profiles.Handlers;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.Extensions;
using VELVEREN.Win32.Utilities.FeatureHelper;
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Common.Extensions;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.RecoveryKey;
using EvviNo.Hub.Win32Agent.Common.Util;
using ExecutionResult = VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions.ExecutionResult;

namespace VELVEREN.Win32.NortaRia.CommandHandlers
{
    /// <summary>
    /// Handler for rotating static bitLocker recovery key. 
    /// </summary>
    public class StaticBitLockerRecoveryKeyHandler : ICommandHandler
    {
        /// <summary>
        /// Reads protector records by status and saves new or updated records; both the active
        /// snapshot and the database updates go through it.
        /// </summary>
        private readonly IBitLockerProtectorProvider bitLockerProtectorProvider;
        /// <summary>
        /// Adds the recovery key to a volume and returns the resulting protector ID as a string,
        /// which may be empty when nothing was added.
        /// </summary>
        private readonly IRecoveryKeyManager recoveryKeyManager;
        /// <summary>
        /// Supplies both the encryptable volume list used in enhanced mode and the operating system
        /// volume used otherwise.
        /// </summary>
        private readonly IVolumeProvider volumeProvider;
        private readonly IFeatureHelper featureHelper;
        private readonly IProfileHelper profileHelper;
        private readonly IIpcHelper ipcHelper;
        private readonly ILogger<StaticBitLockerRecoveryKeyHandler> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="StaticBitLockerRecoveryKeyHandler" /> class.
        /// </summary>
        /// <param name="bitLockerProtectorProvider">Instace of the Provider class for BitLocker operations.</param>
        /// <param name="recoveryKeyManager"> The recovery key manager.</param>
        /// <param name="volumeProvider">Volume provider instance.</param>
        /// <param name="featureHelper">Feature helper to get runtime feature flags.</param>
        /// <param name="profileHelper">the profile helper</param>
        /// <param name="logger">the logger</param>
        /// <param name="ipcHelper">Instance of the Ipc Helper</param>
        public StaticBitLockerRecoveryKeyHandler(IBitLockerProtectorProvider bitLockerProtectorProvider, IRecoveryKeyManager recoveryKeyManager, IVolumeProvider volumeProvider, IFeatureHelper featureHelper, IProfileHelper profileHelper, IIpcHelper ipcHelper, ILogger<StaticBitLockerRecoveryKeyHandler> logger)
        {
            Enforce.NotNull(bitLockerProtectorProvider, nameof(bitLockerProtectorProvider));
            Enforce.NotNull(recoveryKeyManager, nameof(recoveryKeyManager));
            Enforce.NotNull(volumeProvider, nameof(volumeProvider));
            Enforce.NotNull(featureHelper, nameof(featureHelper));
            Enforce.NotNull(profileHelper, nameof(profileHelper));
            Enforce.NotNull(ipcHelper, nameof(ipcHelper));

            this.bitLockerProtectorProvider = bitLockerProtectorProvider;
            this.recoveryKeyManager = recoveryKeyManager;
            this.volumeProvider = volumeProvider;
            this.featureHelper = featureHelper;
            this.profileHelper = profileHelper;
            this.ipcHelper = ipcHelper;
            this.logger = logger;
        }

        /// <summary>
        /// Rotates the BitLocker static recovery key as part of the static recovery key rotation command
        /// Uses the volumeProvider to get the correct list of volumes.
        /// </summary>
        /// <param name="commandDetails">The payload which has the static recovery key</param>
        public async Task<ExecutionResult> ProcessCommandAsync(ProcessCommandEntity commandDetails)
        {
            // Exceptions from anywhere in the rotation are logged and turned into a default
            // result, not propagated. These include malformed XML in TryParseCommand and the
            // rethrow in UpdateDbWithNewKeysAsync.
            try
            {
                logger.LogDebug("BitLocker: Processing StaticRecoveryKey rotation command. ProfileUdid: {profileUdid}, CommandId: {commandUdid}",
                    commandDetails.ProfileUdid, commandDetails.CommandUdid);
                // TryParseCommand has already logged the reason, so this branch only returns.
                if (!TryParseCommand(commandDetails, out var recoveryKey, out var generationDateTime))
                {
                    return new ExecutionResult();
                }
                logger.LogDebug("BitLocker: Successfully fetched StaticRecoveryKey and generation time. CommandId: {commandUdid}, " +
                    "Generation time: {generationTime}",
                    commandDetails.CommandUdid, generationDateTime);
                // This snapshot is taken before any new key is saved and is reused twice: as the
                // source of grace and rotation periods, and as the set to demote. Fetching it
                // after UpdateDbWithNewKeysAsync could pull in the just-saved Active records.
                var activeRecoveryKeys = await bitLockerProtectorProvider
                    .GetBitLockerProtectorModelAsync(BitlockerProtectorStatus.Active)
                    .ConfigureAwait(false);
                // Having no active record is treated as an unauthorized profile. This check also
                // guarantees that activeRecoveryKeys[0] exists when UpdateDbWithNewKeysAsync reads
                // it.
                if (activeRecoveryKeys.Count <= 0)
                {
                    logger.LogError("ERROR: Command received for unauthorized profile");
                    return new ExecutionResult();
                }

                // A missing or unparseable setting stops the command before any volume gets a new
                // key.
                var encryptionTypeString = await profileHelper.GetProfileSettingByProfileGroupIdAsync("com.lanvaren.winrt.encryption", "EncryptedVolume").ConfigureAwait(false);
                EncryptionType encryptionType = default;
                if (!encryptionTypeString.TryParseEnum(out encryptionType))
                {
                    logger.LogError("Unable to find Encryption type in database. EncryptionTypeString : {encryptionTypeString}", encryptionTypeString);
                    return new ExecutionResult();
                }

                // For example, enhanced mode with three encryptable volumes yields three entries,
                // some possibly empty if adding failed; any other case yields one entry for the OS
                // volume.
                var volumeProtectorIdList = await CreateProtectorIdListAsync(encryptionType, recoveryKey).ConfigureAwait(false);
                // The command continues when at least one entry is a real protector ID. For
                // example, ["", "id1"] continues, while a list holding only empty strings or
                // empty-GUID strings stops here.
                if (!volumeProtectorIdList.Any(x => !x.IsNullOrEmptyOrEmptyGuid()))
                {
                    logger.LogError("BitLocker: unable to add new StaticRecoveryKey to any volume.");
                    return new ExecutionResult();
                }

                // New Active records are written before the old ones are demoted. If demotion
                // fails partway, the new key is already recorded as active.
                await UpdateDbWithNewKeysAsync(volumeProtectorIdList, activeRecoveryKeys, generationDateTime).ConfigureAwait(false);
                await UpdateDbForPendingRemovalsAsync(activeRecoveryKeys).ConfigureAwait(false);

                // All system level operations to be added to this IPC call only
                // All work pertaining to Native environment or APIs are to be handled here
                await ipcHelper.DelegateToSystemProcessIpcAsync(new IpcEntity
                {
                    IpcTypes = IpcTypes.BitlockerRecoveryRemoval,
                    RequestObject = "BitlockerRecoveryRemoval"
                }).ConfigureAwait(false);

                return new ExecutionResult { ExecutionStatus = ExecutionStatus.Sucess };
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception");
                return new ExecutionResult();
            }
        }

        /// <summary>
        /// The payload must contain cmd/parms/BitLockerStaticRecoveryKey and
        /// cmd/parms/GenerationTimestamp elements, each carrying a value attribute. Both outputs
        /// start as null, so a missing element or attribute leaves null and the method returns
        /// false.
        /// </summary>
        private bool TryParseCommand(ProcessCommandEntity commandDetails, out string recoveryKey, out string generationDateTime)
        {
            recoveryKey = null;
            generationDateTime = null;
            // Invalid XML throws here instead of producing false. The exception is handled by the
            // catch in ProcessCommandAsync.
            var xDocument = XDocument.Parse(commandDetails.CommandPayload);
            var recoveryKeyElement = xDocument.Element("cmd")?.Element("parms")?.Element("BitLockerStaticRecoveryKey");
            if (recoveryKeyElement?.Attribute("value") != null)
            {
                recoveryKey = recoveryKeyElement.Attribute("value").Value;
            }

            var generationDateTimeElement = xDocument.Element("cmd")?.Element("parms")?.Element("GenerationTimestamp");
            if (generationDateTimeElement?.Attribute("value") != null)
            {
                generationDateTime = generationDateTimeElement.Attribute("value").Value;
            }

            // The timestamp is checked only for presence and is stored later as the raw string,
            // without being parsed as a date.
            if (string.IsNullOrEmpty(recoveryKey) || string.IsNullOrEmpty(generationDateTime))
            {
                logger.LogError("Error processing Command: {SetBitLockerRecoveryKey}, recoveryKey or generation time is found to be null", DeviceQueueCommandType.SetBitLockerRecoveryKey);
                return false;
            }

            
            return true;
        }

        private async Task<List<string>> CreateProtectorIdListAsync(EncryptionType encryptionType, string recoveryKey)
        {
            logger.LogDebug("BitLocker: Successfully fetched Bitlocker encryption type from DB");
            var volumeProtectorIdList = new List<string>();

            // The feature flag is queried only for the Enhanced type; for any other type the
            // lookup is skipped. For example, Enhanced with the flag off still takes the
            // OS-volume-only branch.
            bool IsEnhancedMode = encryptionType == EncryptionType.Enhanced  ? await featureHelper.IsFeatureEnabledAsync("BitlockerEnhancementMode").ConfigureAwait(false) : false;

            if (IsEnhancedMode)
            {
                // ToList materializes the volume sequence once before keys are added to each
                // volume.
                foreach (var volume in volumeProvider.EncryptableVolumes.ToList())
                {
                    // Every result is appended, even an empty one, so the caller decides which IDs
                    // are usable.
                    volumeProtectorIdList.Add(recoveryKeyManager.AddRecoveryKey(volume, recoveryKey));
                }
            }
            else
            {
                volumeProtectorIdList.Add(recoveryKeyManager.AddRecoveryKey(volumeProvider.OperatingSystemVolume, recoveryKey));
            }
            return volumeProtectorIdList;
        }

        /// <summary>
        /// Writes one Active Passphrase record for each valid protector ID, all sharing the same
        /// generation time. Grace and rotation periods come from the first old record, so old
        /// records with differing periods are not reflected.
        /// </summary>
        private async Task UpdateDbWithNewKeysAsync(ICollection<string> volumeProtectorIdList, IList<BitLockerProtectorModel> activeRecoveryKeys, string generationDateTime)
        {

            foreach (var volumeProtectorId in volumeProtectorIdList.Where(x => !x.IsNullOrEmptyOrEmptyGuid()))
            {
                try
                {
                    logger.LogDebug("BitLocker: adding new StaticRecoveryKey for volume protector id {protectorId}", volumeProtectorId);
                    var success = await bitLockerProtectorProvider.SaveBitLockerProtectorAsync(new BitLockerProtectorModel
                    {
                        ProtectorId = volumeProtectorId,
                        GracePeriod = activeRecoveryKeys[0].GracePeriod,
                        RotationPeriod = activeRecoveryKeys[0].RotationPeriod,
                        Type = ProtectorType.Passphrase.ToString(),
                        Status = BitlockerProtectorStatus.Active.ToString(),
                        GenerationTime = generationDateTime
                    }).ConfigureAwait(false);
                    // A save that returns false is only logged at Error level, and the loop moves
                    // on to the next ID.
                    logger.Log(success ? LogLevel.Debug : LogLevel.Error,
                        "BitLocker: done updating db with new StaticRecoveryKey. Protector id: {protectorId}, Succeeded: {success}",
                        volumeProtectorId, success);
                }
                catch (Exception e)
                {
                    logger.LogError(e, "Exception saving new bitlocker protector.");
                    // The rethrow skips the remaining saves, the demotion step and the IPC
                    // request, and the command returns a default result. Keys already added to
                    // volumes are left in place.
                    throw;
                }
            }
        }

        /// <summary>
        /// Re-saves each previously active record with the same ID, periods and generation time.
        /// The status changes to PendingRemoval, and the type is set to Passphrase regardless of
        /// the stored value.
        /// </summary>
        private async Task UpdateDbForPendingRemovalsAsync(IList<BitLockerProtectorModel> activeRecoveryKeys)
        {
            foreach (var protector in activeRecoveryKeys)
            {
                try
                {
                    logger.LogDebug("BitLocker: updating old StaticRecoveryKey for volume protector id {protectorId}", protector.ProtectorId);
                    var success = await bitLockerProtectorProvider.SaveBitLockerProtectorAsync(new BitLockerProtectorModel
                    {
                        ProtectorId = protector.ProtectorId,
                        GracePeriod = protector.GracePeriod,
                        RotationPeriod = protector.RotationPeriod,
                        Type = ProtectorType.Passphrase.ToString(),
                        Status = BitlockerProtectorStatus.PendingRemoval.ToString(),
                        GenerationTime = protector.GenerationTime
                    }).ConfigureAwait(false);
                    logger.Log(success ? LogLevel.Debug : LogLevel.Error,
                        "BitLocker: done updating db with old StaticRecoveryKey. Protector Id: {protectorId}, Succeeded: {success}",
                        protector.ProtectorId, success);
                }
                catch (Exception e)
                {
                    // Failures here are logged and swallowed, unlike the new-key saves. One bad
                    // record therefore does not stop the rest or the IPC removal request.
                    logger.LogError(e, "Exception saving old bitlocker protector.");
                }
            }
        }
    }
}
