/*
 * Prepares a device for BitLocker by applying profile policy, running the Windows bdehdcfg
 * partition set-up, checking the TPM when a PIN is required, and turning any needed restart into a
 * tray notification and a RestartRequired status. The stored agent setting BitLockerPrepSuccess is
 * read before the command runs and written after it succeeds, so a successful set-up is not
 * repeated on later calls. PrepareForBitlockerToGoEncryptionAsync separately keeps the stored
 * removable-drive setting in line with the request and queues the present removable volumes for
 * encryption. The command is launched with WOW64 file system redirection turned off for the
 * calling thread, and only while the process starts.
 */
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.ProjectResources;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.ProcessStartHelper;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.Encrypt;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.Policy;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.Drive;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.TPM;
using Core.Business;
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using VELVEREN.Win32.AgentHandler.Interrogator.Bitlocker;

namespace EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.Prepare
{
    public class PrepareManager : IPrepareManager
    {
        /// <summary>
        /// Written to both the event log and the logger, and only when bdehdcfg exits with 0, which
        /// is the one case that reports a restart.
        /// </summary>
        private const string RestartMessage = "BitLocker encryption Preparation Completed and the device partition was created. The device requires a restart.";
        private readonly ILogger<PrepareManager> logger;

        /// <summary>
        /// Each collaborator is injected here and kept in a get-only property, so it cannot be
        /// replaced after construction.
        /// </summary>
        public PrepareManager(IAwProcess awProcess, IPolicyManager policyManager, ITpmManager tpmManager, IIpcHelper ipcHelper, IAgentSettingsProvider agentSettings, IEncryptManager encryptManager, IVolumeProvider volumeProvider, IRemovableDriveManager removableDriveManager, IHelper helper, ILogger<PrepareManager> logger)
        {
            AwProcess = awProcess;
            PolicyManager = policyManager;
            TpmManager = tpmManager;
            IpcHelper = ipcHelper;
            AgentSettings = agentSettings;
            EncryptManager = encryptManager;
            VolumeProvider = volumeProvider;
            RemovableDriveManager = removableDriveManager;
            Helper = helper;
            this.logger = logger;
        }

        private IAwProcess AwProcess
        {
            get;
        }

        private IPolicyManager PolicyManager
        {
            get;
        }

        private ITpmManager TpmManager
        {
            get;
        }

        private IIpcHelper IpcHelper
        {
            get;
        }

        private IAgentSettingsProvider AgentSettings
        {
            get;
        }

        private IEncryptManager EncryptManager
        {
            get;
        }

        private IVolumeProvider VolumeProvider
        {
            get;
        }

        private IRemovableDriveManager RemovableDriveManager
        {
            get;
        }

        private IHelper Helper
        {
            get;
        }

        /// <inheritdoc />
        public async Task<ExecutionStatus> PrepareForEncryptionAsync(EncryptionDetails encryptionDetails)
        {
            // Profile policy is applied before the preparation and the TPM check, and it is not
            // rolled back, so it stays set even when the method returns Failed.
            PolicyManager.SetUpBitlockerProfileGpoSettings(encryptionDetails);
            // True only when bdehdcfg ran in this call and exited with 0. It is false when the
            // set-up was already recorded, when the volume status was not 0, or when the command
            // failed or threw.
            var restartRequiredAfterPrepCommand = await PrepareBitlockerAndCheckForSystemRestartAsync().ConfigureAwait(false);
            var restartRequiredAfterTpmActivate = false;

            // The TPM is checked only in the TPM-and-PIN mode; every other mode leaves
            // restartRequiredAfterTpmActivate false.
            if (encryptionDetails.AuthenticationMode == BitlockerAuthenticationModeType.TpmAndPin)
            {
                // A failed TPM check ends the call only when no password fallback is allowed, and
                // then Failed is returned even if preparation asked for a restart. With the
                // fallback allowed, the flow goes on with whatever ValidateTPM wrote to its out
                // argument.
                if (!TpmManager.ValidateTPM(out restartRequiredAfterTpmActivate) && !encryptionDetails.UsePasswordIfTpmNotAvailable)
                {
                    return ExecutionStatus.Failed;
                }
            }

            // Either flag leads to the restart path; for example, prep false and TPM true still
            // returns RestartRequired. Both values are already computed, so the non-short-circuit
            // operator changes nothing here.
            if (restartRequiredAfterPrepCommand | restartRequiredAfterTpmActivate)
            {
                logger.LogInformation("Bitlocker Preparation command was executed and Tpm Validated. A restart is necessary After Prep Command - {restartRequiredAfterPrepCommand} After Tpm Activate - {restartRequiredAfterTpmActivate}.", restartRequiredAfterPrepCommand, restartRequiredAfterTpmActivate);
                GlobalizationResource resource = new GlobalizationResource();
                // The notification is awaited before RestartRequired is returned. Its text comes
                // from a localized resource key, and the other array entries are passed as they
                // stand.
                await IpcHelper.DelegateToIpcAsync(new IpcEntity
                {
                    IpcTypes = IpcTypes.TrayNotification,
                    RequestObject = new IpcCustomObject()
                    {
                        CustomObjectDetails = new string[] { "15000", "Lanvaren Agent", resource.GetString("TrayNotificationTextForTPMActivation"), "1" },
                    },
                }).ConfigureAwait(false);

                return ExecutionStatus.RestartRequired;
            }

            return ExecutionStatus.Success;
        }

        /// <inheritdoc />
        public async Task PrepareForBitlockerToGoEncryptionAsync(EncryptionDetails encryptionDetails)
        {
            // Set when the request turns the feature off but the stored setting still says it is
            // on, so the stored value gets rewritten below.
            bool isBitlockerToGoSupportExist = false;
            if (!encryptionDetails.EnableBitLockerToGoSupport)
            {
                // The comparison ignores case, so the "True" written by bool.TrueString below
                // matches "true" on a later call. A missing setting counts as off.
                var enableBitlockerToGo = await AgentSettings.GetSettingsAsync("EnableBitLockerToGoSupport").ConfigureAwait(false);
                if (enableBitlockerToGo is not null && enableBitlockerToGo.Value.Equals("true", StringComparison.OrdinalIgnoreCase))
                {
                    // Policies are removed only in this off-after-on case. A device that never had
                    // the feature gets no clean-up and no setting write.
                    PolicyManager.RemoveBitlockerToGoPolicySettings();
                    isBitlockerToGoSupportExist = true;
                }
            }

            // For example, a request that turns the feature on saves True; a request that turns it
            // off with true stored saves False; a request that turns it off with nothing or false
            // stored writes nothing.
            if (encryptionDetails.EnableBitLockerToGoSupport | isBitlockerToGoSupportExist)
            {
                await AgentSettings.SaveAgentSettingAsync(new AgentSettingModel()
                {
                    Key = "EnableBitLockerToGoSupport",
                    Value = encryptionDetails.EnableBitLockerToGoSupport ? bool.TrueString : bool.FalseString
                }).ConfigureAwait(false);
            }

            if (encryptionDetails.EnableBitLockerToGoSupport)
            {
                PolicyManager.SetUpBitlockerToGoProfileGpoSettings(encryptionDetails);
                // The removable volumes are copied into a list once, so the loop works on that
                // list while each queue add is awaited in turn.
                var removableDrives = VolumeProvider.RemovableVolumes.ToList();
                foreach (var removableDrive in removableDrives)
                {
                    await RemovableDriveManager.AddToEncryptQueueAsync(removableDrive.DriveLetter).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Determines if a restart is required.
        /// </summary>
        /// <returns>true/false based on if system restart is required or not.</returns>
        private async Task<bool> PrepareBitlockerAndCheckForSystemRestartAsync()
        {
            // Stays false unless the preparation command runs in this call and reports a restart.
            bool isRestartRequired = false;
            int bitLockerEncryptDecryptStatusValue = EncryptManager.GetBitLockerEncryptDecryptStatus(true);
            // Defaults to false when the setting is absent, so a fresh device takes the
            // preparation path.
            bool isBitlockerPrepCompleted = await AgentSettings.GetSettingAsync("BitLockerPrepSuccess", false);

            // check the key in db, isBitlockerPrepCompleted must be false else preparation for bitlocker is already completed
            // Status 0 Unencrypted; will start preparing the system
            logger.LogDebug("Bitlocker encryption status code: {status}", bitLockerEncryptDecryptStatusValue);
            // For example, flag false with status 0 runs bdehdcfg. Flag true with status 0, or
            // flag false with status 1, returns false without running anything.
            if (!isBitlockerPrepCompleted && bitLockerEncryptDecryptStatusValue == 0)
            {
                isRestartRequired = await ExecuteBitlockerConfigurationCommandAsync();
                logger.LogDebug("Bitlocker encryption Preparation Completed. Is System Restart Required - {isRestartRequired}", isRestartRequired);
            }

            return isRestartRequired;
        }

        /// <summary>
        /// Method to execute bitlocker configuration "BdeHdCfg.exe" command to prepare  system partition for bitlocker encryption.
        /// </summary>
        /// <returns>true/false based on the execution for pre-encryption.</returns>
        private async Task<bool> ExecuteBitlockerConfigurationCommandAsync()
        {
            // Any exception from the redirection change, the launch, the wait or the settings
            // write is logged and becomes false, which the caller reads as no restart needed.
            try
            {
                logger.LogDebug("Executing Bitlocker prep command.");
                // Disables file system redirection for the calling thread.
                // File system redirection redirects 32 - bit file system access to the 64 - bit file system by mapping the %windir%\System32 directory to %windir%\SysWOW64.
                // EnableWow64FSRedirection function: https://msdn.microsoft.com/en-us/library/windows/desktop/aa365744.aspx
                var fsRedirectionResult = Wow64Interop.EnableWow64FSRedirection(false);
                try
                {
                    logger.LogDebug("EnableWow64FSRedirection {fsRedirectionResult}.", fsRedirectionResult ? "succeeded" : "failed");
                    // The process starts without a shell and with a hidden window. The cmd.exe
                    // path comes from the directory the helper reports, and it runs bdehdcfg
                    // against the default target with -quiet.
                    var processInfo = new ProcessStartInfo
                    {
                        UseShellExecute = false,
                        WindowStyle = ProcessWindowStyle.Hidden,
                        FileName = Path.Combine(Helper.GetSystemDirectoryPath(), "cmd.exe"),
                        Arguments = "/C bdehdcfg -target default -quiet",
                    };

                    // Run the external process & wait for it to finish
                    AwProcess.Start(processInfo);
                }
                finally
                {
                    // Redirection is restored on the same thread before any await.
                    if (fsRedirectionResult)
                    {
                        // Turns redirection back on only when this code had turned it off.
                        Wow64Interop.EnableWow64FSRedirection(true);
                    }
                }

                // The wait and the exit code use the same AwProcess instance that was started, so
                // Start must have run before this line.
                await AwProcess.WaitForExitAsync(-1).ConfigureAwait(false);
                var exitCode = AwProcess.ExitCode;
                logger.LogDebug("Exit Code from the process {exitCode}", exitCode);

                // Stating -1063256040 is not as success code. 0 is success code for bdehdcfg -target default.
                // StatusCode -1063256040 comes, if bitlocker complete is done again. Since we have secondary check, since the registry "BitLockerPrepSuccess".
                if (exitCode == 0 || exitCode == -1063256040)
                {
                    // Both accepted exit codes record the preparation as done, which keeps
                    // PrepareBitlockerAndCheckForSystemRestartAsync from running the command again
                    // on later calls.
                    await AgentSettings.SaveAgentSettingAsync(new AgentSettingModel()
                    {
                        Key = "BitLockerPrepSuccess",
                        Value = "true"
                    }).ConfigureAwait(false);
                }

                // Only exit code 0 reports a restart; the other accepted code records success but
                // returns false. Any other exit code writes nothing, so the next call tries the
                // command again.
                if (exitCode == 0)
                {
                    EventLogger.LogInformation(RestartMessage, "");
                    logger.LogInformation(RestartMessage);
                    return true;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception");
            }

            return false;
        }

        /// <summary>
        /// Wrapper to redirect 32 - bit file system access.
        /// </summary>
        public class Wow64Interop
        {
            /// <summary>
            /// Enables or disables WOW64 file system redirection for the calling thread.
            /// </summary>
            /// <param name="enable">If this parameter is TRUE, the redirection is enabled. This is the default.
            /// If this parameter is FALSE, the redirection is disabled.</param>
            /// <returns>bool</returns>
            [DllImport("Kernel32.Dll", EntryPoint = "Wow64EnableWow64FsRedirection")]
            public static extern bool EnableWow64FSRedirection(bool enable);
        }
    }
}
