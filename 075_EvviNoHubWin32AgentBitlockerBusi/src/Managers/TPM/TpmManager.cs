/*
 * Wraps the device's TPM object, taken once from the device management provider, to answer
 * presence, activation and ownership questions and to activate it. When provisioning throws, it
 * falls back to starting the BitLocker command-line tool. After encryption,
 * CheckTpmStatusAndResumeBitlockerAsync keeps a MonitorTPMStatus agent setting in step with
 * whether the TPM still needs watching and asks the system process over IPC to monitor it. It then
 * decides whether to resume BitLocker by reading suspend flags that other code writes to the same
 * settings store.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.ProcessStartHelper;
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.Device.Management.Providers;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.Encrypt;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.Prepare;

namespace EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.TPM
{
    /// <summary>
    /// Manager to handle tpm.
    /// </summary>
    public class TpmManager : ITpmManager
    {
        private readonly ILogger<TpmManager> logger;
        /// <summary>
        /// Null when the provider returns no TPM; IsPresent reads that as no TPM on the device, and
        /// each public method checks it, directly or through IsActivated or IsInitialized, before
        /// the object is used.
        /// </summary>
        private readonly ITpm tpm;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="TpmManager"/> class.
        /// </summary>
        /// <param name="deviceManagementProvider">Device management provider.</param>
        /// <param name="awProcess">AW process entity object.</param>
        /// <param name="ipcHelper">Ipc helper object.</param>
        /// <param name="agentSettingsProvider">Agent settings provider.</param>
        /// <param name="encryptManager">Encrypt manager instance.</param>
        /// <param name="logger">Logger object.</param>
        public TpmManager(
            IDeviceManagementProvider deviceManagementProvider,
            IAwProcess awProcess,
            IIpcHelper ipcHelper,
            IAgentSettingsProvider agentSettingsProvider,
            IEncryptManager encryptManager,
            ILogger<TpmManager> logger)
        {
            this.tpm = deviceManagementProvider.GetTpm();
            this.AwProcess = awProcess;
            this.IpcHelper = ipcHelper;
            this.AgentSettingsProvider = agentSettingsProvider;
            this.EncryptManager = encryptManager;
            this.logger = logger;
        }

        private IAwProcess AwProcess { get; }

        private IIpcHelper IpcHelper { get; }

        private IAgentSettingsProvider AgentSettingsProvider { get; }

        private IEncryptManager EncryptManager { get; }

        /// <inheritdoc/>
        public bool Activate()
        {
            // Presence is checked first so that a missing TPM returns false with an error log,
            // instead of reaching IsActivated's plain false and then an activation attempt.
            if (!this.IsPresent())
            {
                this.logger.LogError("TPM is not present on the device.");
                return false;
            }

            if (this.IsActivated())
            {
                this.logger.LogDebug("The TPM is already activated.");
                return true;
            }

            return this.ActivateTpm();
        }

        /// <inheritdoc/>
        public bool IsActivated()
        {
            try
            {
                if (!this.IsPresent())
                {
                    return false;
                }

                (uint kswitchReason, bool isActivated) = this.tpm.IsActivated();

                // Both parts must agree: the TPM counts as activated only when the flag is true
                // and the returned reason code is 0; e.g. (0, true) gives true, while (2, true) or
                // (0, false) give false.
                return isActivated && kswitchReason == 0;
            }
            catch (Exception exception)
            {
                // Any exception from the TPM query is logged and becomes false, so Activate and
                // ValidateTPM then go on to attempt activation.
                this.logger.LogError(exception, "Some exception occured in IsTPMActivated.");
            }

            return false;
        }

        /// <inheritdoc/>
        public bool IsPresent()
        {
            return this.tpm != null;
        }

        /// <inheritdoc/>
        public bool IsInitialized()
        {
            if (!this.IsPresent())
            {
                return false;
            }

            (uint kswitchReason, bool isOwned) = this.tpm.IsOwned();

            // Same rule as activation: owned only when the flag is true and the reason code is 0.
            // Unlike IsActivated, an exception here is not caught and reaches the caller.
            return isOwned && kswitchReason == 0;
        }

        /// <inheritdoc/>
        public bool ValidateTPM(out bool restartRequired)
        {
            // IsActivated is evaluated before the presence check; it returns false by itself when
            // no TPM exists.
            bool isTPMPresent = this.IsPresent();
            bool isTPMActivated = this.IsActivated();
            restartRequired = false;

            if (!isTPMPresent)
            {
                this.logger.LogError("TPM not found. Profile execution failed.");
                return false;
            }

            if (!isTPMActivated)
            {
                this.logger.LogDebug("TPM is not activated");

                // Activate TPM
                this.ActivateTpm();
                restartRequired = true;
            }

            return true;
        }

        /// <inheritdoc/>
        public async Task CheckTpmStatusAndResumeBitlockerAsync(BitlockerAuthenticationModeType authenticationMode, bool? suspendBitlockeUntilTpmIsInitialized)
        {
            // A missing setting, or one whose value parses as true (bool.TryParse ignores case),
            // enables the monitoring branch; a present value that is false or unparseable skips it
            // and leaves monitorTPMStatusValue false.
            AgentSettingModel isTpmStatusSetting = await this.AgentSettingsProvider.GetSettingsAsync("MonitorTPMStatus");
            bool.TryParse(isTpmStatusSetting?.Value, out bool monitorTPMStatusValue);
            bool isMonitorTPMStatusSettingNull = isTpmStatusSetting == null;
            bool isCorrectValue = monitorTPMStatusValue;

            if (isMonitorTPMStatusSettingNull || isCorrectValue)
            {
                // TPM-only mode is never monitored. Example: setting absent, TPM present but not
                // owned, mode not TPMOnly, so the setting is saved as True, the system process is
                // asked to monitor the TPM, and BitLocker is suspended if requested; any other
                // combination in this branch writes False.
                if (this.IsPresent() && !this.IsInitialized() && authenticationMode != BitlockerAuthenticationModeType.TPMOnly)
                {
                    if (isMonitorTPMStatusSettingNull)
                    {
                        this.logger.LogDebug("MonitorTPM status flag not present, inserting it into the DB");
                        AgentSettingModel setting = new AgentSettingModel() { Key = "MonitorTPMStatus", Value = "True" };
                        await this.AgentSettingsProvider.SaveAgentSettingAsync(setting);
                        monitorTPMStatusValue = true;
                    }

                    await this.IpcHelper.DelegateToSystemProcessIpcAsync(new IpcEntity() { IpcTypes = IpcTypes.TpmMonitor }).ConfigureAwait(false);

                    // to resume Bitlocker later after enabling Tpm
                    if (suspendBitlockeUntilTpmIsInitialized.GetValueOrDefault())
                    {
                        // This suspension is what ResumeBitLockerAsync then leaves in place while
                        // the TPM stays uninitialized.
                        this.EncryptManager.SuspendBitlocker();
                    }
                }
                else
                {
                    this.logger.LogDebug("Setting value of MonitorTPMStatus flag to False as Tpm no longer needs to be monitored");
                    AgentSettingModel setting = new AgentSettingModel() { Key = "MonitorTPMStatus", Value = "False" };
                    await this.AgentSettingsProvider.SaveAgentSettingAsync(setting);
                    monitorTPMStatusValue = false;
                }
            }

            // Runs on every path, including when monitoring was skipped, with a null suspend flag
            // treated as false.
            await ResumeBitLockerAsync(monitorTPMStatusValue, suspendBitlockeUntilTpmIsInitialized.GetValueOrDefault());
        }

        private async Task ResumeBitLockerAsync(bool monitorTPMStatusValue, bool suspendBitlockeUntilTpmIsInitialized)
        {
            AgentSettingModel isBitlockerSuspendedSetting = await this.AgentSettingsProvider.GetSettingsAsync("IsBitlockerSuspended").ConfigureAwait(false);
            AgentSettingModel isBitlockerSuspendedBySchedule = await this.AgentSettingsProvider.GetSettingsAsync("IsBitlockerSuspendedBySchedule").ConfigureAwait(false);
            // Either suspend flag set to "true" in any case marks a deliberate suspension, such as
            // the orchestrator's suspend operation, and blocks the automatic resume.
            bool isSuspended = "true".Equals(isBitlockerSuspendedSetting?.Value, StringComparison.OrdinalIgnoreCase) || "true".Equals(isBitlockerSuspendedBySchedule?.Value, StringComparison.OrdinalIgnoreCase);

            // Resume is also held back while all three hold: TPM not owned, monitoring on, and
            // suspend-until-initialized requested; e.g. an unowned TPM with (true, true) skips,
            // while (true, false) resumes.
            if (isSuspended || (!this.IsInitialized() && monitorTPMStatusValue && suspendBitlockeUntilTpmIsInitialized))
            {
                this.logger.LogDebug("Resume Encryption not invoked. Encryption has been suspended intentionally.");
            }
            else
            {
                this.EncryptManager.ResumeBitlocker();
            }
        }

        [SuppressMessage("Portability", "CA1416:Validate platform compatibility", Justification = "Required by design")]
        private bool ActivateTpm()
        {
            try
            {
                (uint retval, uint information) = this.tpm.Provision(false, true);
                this.logger.LogDebug("retVal={retVal}, information={information}", retval, information);
                return retval == 0;
            }
            catch
            {
                // Any exception from provisioning falls back to the command-line tool. Passing
                // false is meant to turn off WOW64 file-system redirection so a 32-bit process
                // reaches the real System32 tool, and the returned flag records whether that
                // worked.
                bool redirectionDisabled = PrepareManager.Wow64Interop.EnableWow64FSRedirection(false);
                if (redirectionDisabled)
                {
                    this.logger.LogDebug("EnableWow64FSRedirection succeeded.");
                }
                else
                {
                    this.logger.LogDebug("EnableWow64FSRedirection failed.");
                }

                var processInfo = new ProcessStartInfo()
                {
                    FileName = "C:\\Windows\\System32\\manage-bde.exe",
                    Arguments = "-tpm -t"
                };

                bool tpmActivationCommandExecutionStatus;
                try
                {
                    tpmActivationCommandExecutionStatus = this.AwProcess.Start(processInfo);
                }
                finally
                {
                    // Redirection is turned back on in finally, even if starting the process
                    // throws, but only when it was turned off; an exception from Start still
                    // leaves the catch block and reaches the caller.
                    if (redirectionDisabled)
                    {
                        PrepareManager.Wow64Interop.EnableWow64FSRedirection(true);
                    }
                }
                this.logger.LogDebug("TPM activation command execution started: {retValue}", tpmActivationCommandExecutionStatus);
                // The result is what the process helper reports for starting the tool, as the log
                // wording says, not a re-check of the TPM state.
                return tpmActivationCommandExecutionStatus;
            }
        }
    }
}
