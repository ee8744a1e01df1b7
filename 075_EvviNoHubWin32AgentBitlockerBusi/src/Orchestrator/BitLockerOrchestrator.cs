/*
 * Coordinates BitLocker operations by calling the prepare, drive, protector, sample, recovery key,
 * TPM, policy and enforcement managers in a fixed order, recording progress in a shared agent
 * settings store. Encryption runs prepare checks, collects recovery protectors per drive manager,
 * validates a sample for remote runs, adds auth protectors, encrypts, then hands off to the TPM
 * manager, which may resume BitLocker. Suspend and resume act on the OS drive, plus fixed drives
 * for Standard encryption, writing flags the TPM manager reads. Decryption may first resume a
 * scheduled suspension, then clears stored BitLocker settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Agent.Entity.SilentEnrollment;
using VELVEREN.Win32.Utilities.GenericHelper;
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Helper.Enforcement;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.AuthProtector;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.Drive;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.Encrypt;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.Policy;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.Prepare;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.RecoveryKey;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.Sample;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.TPM;

namespace EvviNo.Hub.Win32Agent.Bitlocker.Business.Orchestrator

{
    /// <summary>
    /// Bitlocker Plugin orchestrator class.
    /// </summary>
    public class BitLockerOrchestrator : IBitLockerOrchestrator
    {
        /// <summary>
        /// These texts are both logged and returned as the result's Logs, so callers can tell which
        /// drive step failed.
        /// </summary>
        private const string ErrorMessageForSuspendBitLockerOnOsDrive = "Failed to Suspend BitLocker Encryption on OS Drive";
        private const string ErrorMessageForSuspendBitLockerOnFixedDrive = "Failed to Suspend BitLocker Encryption on Fixed Drives";
        private const string ErrorMessageForResumeBitLockerOnOsDrive = "Failed to Resume BitLocker Encryption on OS Drive";
        private const string ErrorMessageForResumeBitLockerOnFixedDrive = "Failed to Resume BitLocker Encryption on Fixed Drives";

        private readonly ILogger<BitLockerOrchestrator> logger;
        private readonly IAgentSettingsProvider agentSettingsProvider;
        private readonly IPrepareManager prepareManager;
        private readonly IEnforcementHelper enforcementHelper;
        private readonly IEncryptManager encryptManager;
        private readonly IGenericRegistryHelper registryHelper;
        private readonly IAuthProtectorManager authProtectorManager;
        private readonly ITpmManager tpmManager;
        private readonly ISampleManager sampleManager;
        /// <summary>
        /// Supplies the per-drive managers: a list for each encryption type during encryption, and
        /// single OS and fixed drive managers for suspend and resume.
        /// </summary>
        private readonly IDriveEncryptionManagerFactory driveEncryptionManagerFactory;
        private readonly IRecoveryKeyManager recoveryKeyManager;
        private readonly IPolicyManager policyManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="BitLockerOrchestrator"/> class.
        /// </summary>
        /// <param name="agentSettingsProvider">Agent settings provider instance.</param>
        /// <param name="prepareManager">Prepare manager instance.</param>
        /// <param name="enforcementHelper">Enforcement helper instance.</param>
        /// <param name="encryptManager">Encrypt manager instance.</param>
        /// <param name="registryHelper">Registry helper instance.</param>
        /// <param name="authProtectorManager">AuthProtector manager instance.</param>
        /// <param name="tpmManager">Tpm manager instance.</param>
        /// <param name="sampleManager">Sample manager instance.</param>
        /// <param name="driveEncryptionManagerFactory">DriveEncryptionManagerFactory instance. </param>
        /// <param name="recoveryKeyManager">Recovery key Manager instance.</param>
        /// <param name="policyManager">Policy manager instance.</param>
        /// <param name="logger">Logger instance.</param>
        public BitLockerOrchestrator(
            IAgentSettingsProvider agentSettingsProvider,
            IPrepareManager prepareManager,
            IEnforcementHelper enforcementHelper,
            IEncryptManager encryptManager,
            IGenericRegistryHelper registryHelper,
            IAuthProtectorManager authProtectorManager,
            ITpmManager tpmManager,
            ISampleManager sampleManager,
            IDriveEncryptionManagerFactory driveEncryptionManagerFactory,
            IRecoveryKeyManager recoveryKeyManager,
            IPolicyManager policyManager,
            ILogger<BitLockerOrchestrator> logger)
        {
            this.agentSettingsProvider = agentSettingsProvider;
            this.prepareManager = prepareManager;
            this.enforcementHelper = enforcementHelper;
            this.encryptManager = encryptManager;
            this.registryHelper = registryHelper;
            this.authProtectorManager = authProtectorManager;
            this.tpmManager = tpmManager;
            this.sampleManager = sampleManager;
            this.driveEncryptionManagerFactory = driveEncryptionManagerFactory;
            this.recoveryKeyManager = recoveryKeyManager;
            this.policyManager = policyManager;
            this.logger = logger;
        }

        /// <inheritdoc/>
        public async Task<ExecutionResult> DecryptAsync(string retainBitlockerEncryption)
        {
            try
            {
                logger.LogDebug("Decrypt invoked with retainBitlockerEncryption={RetainBitlockerEncryption}", retainBitlockerEncryption);

                bool decryptSystem = true;
                // If the setting is missing or does not parse, deviceOwnership keeps the enum's
                // default value, and the comparison below then depends on whether that default is
                // Device.
                var isParsable = Enum.TryParse((await agentSettingsProvider.GetSettingsAsync("DeviceOwnershipId"))?.Value, true, out DeviceOwnershipType deviceOwnership);

                // Encryption is kept only when the flag string is "True" in any case and ownership
                // is anything but Device; e.g. ("true", non-Device) retains, while ("True",
                // Device) or ("False", any) decrypts.
                if ("True".Equals(retainBitlockerEncryption, StringComparison.OrdinalIgnoreCase) && !DeviceOwnershipType.Device.Equals(deviceOwnership))
                {
                    // A scheduled suspension is resumed before the encryption is kept; ResumeAsync
                    // also writes IsBitlockerResumed, which the cleanup below deletes again.
                    if (bool.TryParse((await agentSettingsProvider.GetSettingsAsync("IsBitlockerSuspendedBySchedule").ConfigureAwait(false))?.Value, out bool isBitlockerSuspendedBySchedule) && isBitlockerSuspendedBySchedule)
                    {
                        logger.LogInformation("Resuming the encryption for the device");
                        // A failed resume stops here, and the call reports NotCompleted.
                        var resumeResult = await this.ResumeAsync(EncryptionType.Standard).ConfigureAwait(false);
                        if (resumeResult.ExecutionStatus != ExecutionStatus.Completed)
                        {
                            logger.LogError("Failed to resume the encryption for the device");
                            return new ExecutionResult() { ExecutionStatus = ExecutionStatus.NotCompleted, Logs = resumeResult.Logs };
                        }
                    }

                    logger.LogInformation("Retaining the encryption for the device, Retention for encryption is : {retainBitlockerEncryption}", retainBitlockerEncryption);
                    decryptSystem = false;
                }
                else
                {
                    logger.LogInformation("We will decrypt the device, Retention for encryption is : {retainBitlockerEncryption}, Device ownership is: {deviceOwnership}", retainBitlockerEncryption, deviceOwnership);
                }

                // Set before any drive work and deleted near the end of the cleanup, so if an
                // exception interrupts the steps in between, it stays stored as true.
                await agentSettingsProvider.SaveAgentSettingAsync(new AgentSettingModel() { Key = "IsBitlockerProfileBeingInstalled", Value = "true" }).ConfigureAwait(false);

                encryptManager.RefreshVolumes();
                // Enforcement is switched off before drive changes, on both the decrypt and the
                // retain path.
                enforcementHelper.HandleEnforcement(false);

                // Only the system decryption is skipped when retaining; the settings cleanup below
                // runs on both paths.
                if (decryptSystem == true)
                {
                    await encryptManager.DecryptSystemAsync().ConfigureAwait(false);
                }

                // Resets stored protector IDs and flags, removes the monitoring flag the TPM
                // manager keeps, and deletes the PIN and password length registry values; a throw
                // in any step skips the rest and returns NotCompleted.
                await agentSettingsProvider.SaveAgentSettingAsync(new AgentSettingModel() { Key = "BitLockerStartupPinFailure", Value = "false" }).ConfigureAwait(false);
                await agentSettingsProvider.SaveAgentSettingAsync(new AgentSettingModel() { Key = "TpmAndPinProtectorID", Value = string.Empty }).ConfigureAwait(false);
                await agentSettingsProvider.SaveAgentSettingAsync(new AgentSettingModel() { Key = "BitlockerPassphraseId", Value = string.Empty }).ConfigureAwait(false);
                await agentSettingsProvider.SaveAgentSettingAsync(new AgentSettingModel() { Key = "IsBitlockerSuspended", Value = "false" }).ConfigureAwait(false);
                await agentSettingsProvider.DeleteAgentSettingAsync("MonitorTPMStatus").ConfigureAwait(false);
                await agentSettingsProvider.DeleteAgentSettingAsync("BitlockerPendingUserInput").ConfigureAwait(false);
                registryHelper.DeleteFromRegistry("SOFTWARE\\LANVAREN", "BitlockerMinPinLength");
                registryHelper.DeleteFromRegistry("SOFTWARE\\LANVAREN", "BitlockerMinPasswordLength");
                await agentSettingsProvider.DeleteAgentSettingAsync("IsBitlockerProfileBeingInstalled").ConfigureAwait(false);
                await agentSettingsProvider.DeleteAgentSettingAsync("BitlockerProfileUniqueId").ConfigureAwait(false);

                var isBitlockerResumedSetting = await agentSettingsProvider.GetSettingsAsync("IsBitlockerResumed");
                if (isBitlockerResumedSetting != null)
                {
                    await agentSettingsProvider.DeleteAgentSettingAsync("IsBitlockerResumed").ConfigureAwait(false);
                }

                await agentSettingsProvider.DeleteAgentSettingAsync("BitLockerNumericalPassword").ConfigureAwait(false);
                var enableBitLockerToGoSupport = await agentSettingsProvider.GetSettingsAsync("EnableBitLockerToGoSupport");
                // BitLocker To Go policy is removed only when that setting exists and equals true
                // ignoring case, and the setting itself is deleted first.
                if (enableBitLockerToGoSupport != null && enableBitLockerToGoSupport.Value.Equals("true", StringComparison.OrdinalIgnoreCase))
                {
                    await agentSettingsProvider.DeleteAgentSettingAsync("EnableBitLockerToGoSupport").ConfigureAwait(false);
                    policyManager.RemoveBitlockerToGoPolicySettings();
                }
            }
            catch(Exception e)
            {
                logger.LogError(e, "Decryption failed in orchestrator ");
                // No Logs text is returned on this path; the exception only reaches the logger.
                return new ExecutionResult() { ExecutionStatus = ExecutionStatus.NotCompleted };
            }

            return new ExecutionResult() { ExecutionStatus = ExecutionStatus.Completed };
        }

        /// <inheritdoc/>
        public async Task<ExecutionStatus> EncryptAsync(EncryptionDetails encryptionDetails, bool isLocalEnforcement)
        {
            try
            {
                // Volumes are refreshed first, as in every operation here, before any volume
                // status is read.
                encryptManager.RefreshVolumes();
                if (!isLocalEnforcement)
                {
                    var driveOverallStatus = encryptManager.GetBitLockerEncryptDecryptStatus(true);
                    // For remote runs only, an overall status of 3, which the log text describes
                    // as decryption in progress or paused, ends the run with Failed before
                    // anything is prepared.
                    if (driveOverallStatus == 3)
                    {
                        logger.LogInformation("Decryption status is InProgress/Paused. Profile installation is failed.");
                        return ExecutionStatus.Failed;
                    }
                }

                // first time precondition
                var executionStatus = await prepareManager.PrepareForEncryptionAsync(encryptionDetails).ConfigureAwait(false);
                // Any preparation result other than Success is returned as is, so callers see the
                // exact outcome; nothing has been encrypted at that point.
                if (executionStatus != ExecutionStatus.Success)
                {
                    return executionStatus;
                }

                logger.LogDebug("encryption type={type}", encryptionDetails.EncryptionType);

                var encryptionManagers = driveEncryptionManagerFactory.GetEncryptionManagers(encryptionDetails.EncryptionType);

                logger.LogDebug("encryption manager count={count}", encryptionManagers.Count);
                Dictionary<IEncryptableVolume, string> protectorCollection = new Dictionary<IEncryptableVolume, string>();
                // Each drive manager adds its recovery protectors and returns them keyed by
                // volume; a null return from any manager stops with Failed, possibly after earlier
                // managers already added theirs.
                foreach(var encryptionManager in encryptionManagers)
                {
                    Dictionary<IEncryptableVolume, string> protectors = await encryptionManager.AddRecoveryKeyAsync(encryptionDetails);
                    if (protectors == null)
                    {
                        return ExecutionStatus.Failed;
                    }

                    foreach (var item in protectors)
                    {
                        // Dictionary.Add throws if two managers return the same volume, and the
                        // catch below turns that into Failed.
                        protectorCollection.Add(item.Key, item.Value);
                    }
                }

                // The sample is sent only for remote runs that produced at least one non-blank
                // protector ID; per the else log, blank IDs mean the key was already on the
                // device. Example: {C: "", D: "id"} sends, {C: "", D: " "} does not.
                if (!isLocalEnforcement && protectorCollection.Any(protectorId => !string.IsNullOrWhiteSpace(protectorId.Value)))
                {
                    logger.LogDebug("Sending BitLocker Sample and Validate Response.");
                    var result = await sampleManager.SendAndValidateSampleAsync(encryptionDetails.IsBitlockerProfileEnhanced).ConfigureAwait(false);
                    if (!result.success)
                    {
                        // On sample failure the collected protectors are handed to the sample
                        // manager before the run fails, and encryption never starts.
                        await sampleManager.HandleSampleSendFailureAsync(protectorCollection).ConfigureAwait(false);
                        return ExecutionStatus.Failed;
                    }
                }
                else
                {
                    logger.LogDebug("All Recovery Keys are already present on the device. Therefore not Sending Bitlocker Sample");
                }

                // Auth protectors and the static recovery key are added only after recovery keys
                // are in place and, for remote runs, validated.
                await authProtectorManager.AddAuthProtectorsAsync(encryptionDetails).ConfigureAwait(false);
                await recoveryKeyManager.SaveStaticRecoveryKeyAsync(encryptionDetails, isLocalEnforcement).ConfigureAwait(false);

                // encrypt
                logger.LogDebug("Calling encrypt handlers.");

                // Managers encrypt in the order the factory returned them, each awaited before the
                // next.
                foreach (var encryptionManager in encryptionManagers)
                {
                    await encryptionManager.EncryptAsync(encryptionDetails).ConfigureAwait(false);
                }

                logger.LogDebug("Done with encrypt handlers.");
                // Must follow encryption: the TPM manager may suspend BitLocker until the TPM is
                // initialized, and otherwise resumes it unless a suspend flag is set.
                await this.tpmManager.CheckTpmStatusAndResumeBitlockerAsync(encryptionDetails.AuthenticationMode, encryptionDetails.SuspendBitlockeUntilTpmIsInitialized).ConfigureAwait(false);
                enforcementHelper.HandleEnforcement(encryptionDetails.RealTimeEnforcement);

                // post condition
                logger.LogDebug("Preparing prepare bitlocker go encryption.");
                // BitLocker To Go preparation runs last; unless it throws, it does not change the
                // returned status.
                await prepareManager.PrepareForBitlockerToGoEncryptionAsync(encryptionDetails).ConfigureAwait(false);
                logger.LogDebug("Done preparing prepare bitlocker go encryption.");

                // Always Success here, since any other preparation result was returned earlier.
                return executionStatus;
            }
            catch (Exception e)
            {
                logger.LogError(e, "Encryption failed in orchestrator");
                // Exceptions from any step end as Failed, and drive changes already made by
                // earlier steps stay in place.
                return ExecutionStatus.Failed;
            }
        }

        /// <inheritdoc/>
        public async Task<ExecutionResult> SuspendAsync(EncryptionType encryptionType, uint rebootCount)
        {
            try
            {
                encryptManager.RefreshVolumes();
                IDriveEncryptionManager osDriveEncryptionManager = driveEncryptionManagerFactory.GetOsDriveEncryptionManager();
                // The OS drive is suspended first; rebootCount is passed to each drive manager and
                // stored below.
                bool isBitlockerSuspended = osDriveEncryptionManager.Suspend(rebootCount);
                if (!isBitlockerSuspended)
                {
                    logger.LogError(ErrorMessageForSuspendBitLockerOnOsDrive);
                    return new ExecutionResult() { ExecutionStatus = ExecutionStatus.NotCompleted, Logs = ErrorMessageForSuspendBitLockerOnOsDrive };
                }

                if (encryptionType == EncryptionType.Standard)
                {
                    IDriveEncryptionManager fixedDriveEncryptionManager = driveEncryptionManagerFactory.GetFixedDriveEncryptionManager();
                    // isBitlockerSuspended is true at this point, so the combined value equals the
                    // fixed-drive result; if that fails, the OS drive stays suspended and none of
                    // the settings below are written.
                    isBitlockerSuspended &= fixedDriveEncryptionManager.Suspend(rebootCount);

                    if (!isBitlockerSuspended)
                    {
                        logger.LogError(ErrorMessageForSuspendBitLockerOnFixedDrive);
                        return new ExecutionResult() { ExecutionStatus = ExecutionStatus.NotCompleted, Logs = ErrorMessageForSuspendBitLockerOnFixedDrive };
                    }
                }

                // These flags mark a manual rather than scheduled suspension; IsBitlockerSuspended
                // set to true stops the TPM manager from resuming BitLocker automatically.
                await agentSettingsProvider.SaveAgentSettingAsync(new AgentSettingModel() { Key = "BitLockerPendingRebootCount", Value = rebootCount.ToString() }).ConfigureAwait(false);
                await agentSettingsProvider.SaveAgentSettingAsync(new AgentSettingModel() { Key = "IsBitlockerSuspended", Value = "true" }).ConfigureAwait(false);
                await agentSettingsProvider.SaveAgentSettingAsync(new AgentSettingModel() { Key = "IsBitlockerSuspendedBySchedule", Value = "false" }).ConfigureAwait(false);

                var isBitlockerResumedSetting = await agentSettingsProvider.GetSettingsAsync("IsBitlockerResumed").ConfigureAwait(false);
                if (isBitlockerResumedSetting != null)
                {
                    // The resumed marker left by an earlier ResumeAsync is removed, only if
                    // present.
                    await agentSettingsProvider.DeleteAgentSettingAsync("IsBitlockerResumed").ConfigureAwait(false);
                }

                // Every failure returned earlier, so this is Completed whenever it is reached.
                return new ExecutionResult() { ExecutionStatus = isBitlockerSuspended ? ExecutionStatus.Completed : ExecutionStatus.NotCompleted };
            }
            catch (Exception exception)
            {
                // Exceptions are not logged here; only their message is returned in Logs.
                return new ExecutionResult() { ExecutionStatus = ExecutionStatus.NotCompleted, Logs = exception.Message };
            }
        }

        /// <inheritdoc/>
        public async Task<ExecutionResult> ResumeAsync(EncryptionType encryptionType)
        {
            try
            {
                encryptManager.RefreshVolumes();
                IDriveEncryptionManager osDriveEncryptionManager = driveEncryptionManagerFactory.GetOsDriveEncryptionManager();
                // Same order as SuspendAsync: OS drive, then fixed drives only for Standard; a
                // failed fixed-drive resume leaves the OS drive resumed and skips the settings
                // updates.
                bool isBitlockerResumed = osDriveEncryptionManager.Resume();

                if (!isBitlockerResumed)
                {
                    logger.LogError(ErrorMessageForResumeBitLockerOnOsDrive);
                    return new ExecutionResult() { ExecutionStatus = ExecutionStatus.NotCompleted, Logs = ErrorMessageForResumeBitLockerOnOsDrive };
                }

                if (encryptionType == EncryptionType.Standard)
                {
                    IDriveEncryptionManager fixedDriveEncryptionManager = driveEncryptionManagerFactory.GetFixedDriveEncryptionManager();
                    isBitlockerResumed &= fixedDriveEncryptionManager.Resume();

                    if (!isBitlockerResumed)
                    {
                        logger.LogError(ErrorMessageForResumeBitLockerOnFixedDrive);
                        return new ExecutionResult() { ExecutionStatus = ExecutionStatus.NotCompleted, Logs = ErrorMessageForResumeBitLockerOnFixedDrive };
                    }
                }

                // The pending reboot count written by SuspendAsync is deleted only when present.
                if (await agentSettingsProvider.GetSettingsAsync("BitLockerPendingRebootCount").ConfigureAwait(false) != null)
                {
                    await agentSettingsProvider.DeleteAgentSettingAsync("BitLockerPendingRebootCount").ConfigureAwait(false);
                }

                // IsBitlockerResumed records whether the suspension being undone was scheduled:
                // "True" if IsBitlockerSuspendedBySchedule parses as true, otherwise "False",
                // including when it is missing; the scheduled flag itself is left unchanged.
                bool.TryParse((await agentSettingsProvider.GetSettingsAsync("IsBitlockerSuspendedBySchedule").ConfigureAwait(false))?.Value, out bool isBitLockerSuspendedBySchedule);
                await agentSettingsProvider.SaveAgentSettingAsync(new AgentSettingModel() { Key = "IsBitlockerResumed", Value = isBitLockerSuspendedBySchedule.ToString() }).ConfigureAwait(false);
                // Clearing this flag lets the TPM manager's automatic resume run again, unless the
                // scheduled flag is still true.
                await agentSettingsProvider.SaveAgentSettingAsync(new AgentSettingModel() { Key = "IsBitlockerSuspended", Value = "false" }).ConfigureAwait(false);
                return new ExecutionResult() { ExecutionStatus = isBitlockerResumed ? ExecutionStatus.Completed : ExecutionStatus.NotCompleted };
            }
            catch (Exception exception)
            {
                // As in SuspendAsync, an exception yields NotCompleted with its message and no log
                // entry.
                return new ExecutionResult() { ExecutionStatus = ExecutionStatus.NotCompleted, Logs = exception.Message };
            }
        }
    }
}
