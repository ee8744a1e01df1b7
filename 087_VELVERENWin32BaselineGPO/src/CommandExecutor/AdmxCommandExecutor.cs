/*
 * Applies and reverts ADMX policy content by running a UEM executable that is bundled with the
 * agent. ApplyPolicies reads the policy file from the baseline's "_UEM" folder and passes its text
 * to ApplyPolicySettings, which locates the executable and delegates to
 * baselineHelper.ExecuteUemProcessWithPipeStream. Every apply or restore first writes the calling
 * process's executable path into an HKLM registry value and deletes it after the run. Restores
 * pass empty content, and the intermediate restore also sets revertLatest. The machine or user
 * applied flag on PayloadResult records which modes ApplyPolicies ran, and
 * RestoreIntermediateBackUp later reads those flags to decide what to revert.
 */
namespace VELVEREN.Win32.BaselineGPO.CommandExecutor
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.InteropServices;
    using Microsoft.Extensions.Logging;
    using VELVEREN.Win32.BaselineGPO.CommandExecutor.Interface;
    using VELVEREN.Win32.BaselineGPO.Interface;
    using VELVEREN.Win32.BaselineGPO.Model;
    using VELVEREN.Win32.Utilities.GenericHelper;
    using VELVEREN.Win32.Utilities.RegistryManager;
    using VELVEREN.Win32.Utilities.Wrapper.Abstract;
    using Microsoft.Win32;
    /// <summary>
    /// Command Execution for Admx Polices.
    /// </summary>
    public class AdmxCommandExecutor : IAdmxCommandExecutor
    {
        /// <summary>
        /// Supplies AgentBinaryPath, which roots every folder and executable path in this class,
        /// and the user session id needed for user-mode runs.
        /// </summary>
        private readonly IHelper helper;

        private readonly IFileSystemWrapper fileSystemWrapper;

        private readonly IRegistryManager registryManager;

        private readonly IBaselineHelper baselineHelper;

        private readonly ILogger<AdmxCommandExecutor> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="AdmxCommandExecutor"/> class.
        /// </summary>
        /// <param name="fileSystemWrapper">fileSystemWrapper.</param>
        /// <param name="helper">helper.</param>
        /// <param name="registryManager">registryManager.</param>
        /// <param name="baselineHelper">baselineHelper.</param>
        /// <param name="logger">logger.</param>
        public AdmxCommandExecutor(IFileSystemWrapper fileSystemWrapper, IHelper helper, IRegistryManager registryManager, IBaselineHelper baselineHelper, ILogger<AdmxCommandExecutor> logger)
        {
            this.fileSystemWrapper = fileSystemWrapper;
            this.helper = helper;
            this.registryManager = registryManager;
            this.baselineHelper = baselineHelper;
            this.logger = logger;
        }

        /// <inheritdoc/>
        public BaselineAppliedStatus ApplyPolicies(PayloadResult baseline, Metadata metadata)
        {
            try
            {
                // Work is done only for a baseline that is not yet applied or that is marked for
                // reapply; any other baseline falls through to AlreadyApplied.
                if (!baseline.BaselineAppliedStatus || baseline.ReapplyStatus)
                {
                    this.logger.LogDebug("Started Applying Admx policies in the baseline: {Uuid}", baseline.BaselineUuid);
                    // For example, an AgentBinaryPath of C:\Agent and a uuid of abc give
                    // C:\Agent\Baseline\abc_UEM.
                    string baselineUemFolder = Path.Combine(this.helper.AgentBinaryPath, "Baseline", baseline.BaselineUuid + "_UEM");
                    if (!this.fileSystemWrapper.IsDirectoryExists(baselineUemFolder))
                    {
                        // This early return does not go through the catch block, so the applied
                        // flag for this mode is left unchanged.
                        this.logger.LogError("Custom policy folder {Src} does not exist for Baseline {Uuid}", baselineUemFolder, baseline.BaselineUuid);
                        return BaselineAppliedStatus.FailedToApply;
                    }

                    // The process path must be in the registry before the executable runs, and it
                    // is removed only after ApplyPolicySettings returns normally.
                    this.UpdateProcessNameToRegistry();

                    string uemFile = Path.Combine(baselineUemFolder, metadata.Name);
                    this.logger.LogDebug("Reading the content from xml file {UemFile}", uemFile);
                    if (!this.fileSystemWrapper.IsFileExists(uemFile))
                    {
                        // Thrown into this method's own catch block, which logs the error, clears
                        // the mode's applied flag and returns FailedToApply.
                        throw new FileNotFoundException($"Custom UEM file does not exist in the path {uemFile}");
                    }

                    string policyContent = this.fileSystemWrapper.ReadAllText(uemFile);

                    // HasMachinePolicies selects machine mode or user mode, and user mode throws
                    // when no user session id is available. The boolean result is not inspected,
                    // so success here means only that no exception was raised.
                    this.ApplyPolicySettings(metadata.HasMachinePolicies, policyContent);

                    this.DeleteProcessNameFromRegistry();

                    // Only the flag for the mode that ran is set, so a baseline needs separate
                    // runs to mark both the machine and the user flags.
                    this.UpdateAdmxPolicyAppliedStatus(metadata.HasMachinePolicies, baseline, true);
                    this.logger.LogDebug("Applies the Admx policies successfully");
                    return BaselineAppliedStatus.SuccessfullyApplied;
                }
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Failed in applying admx policies in the baseline: {Uuid}", baseline.BaselineUuid);
                // Clears the same mode flag that a successful run would have set, so
                // RestoreIntermediateBackUp will not revert this mode.
                this.UpdateAdmxPolicyAppliedStatus(metadata.HasMachinePolicies, baseline, false);
                return BaselineAppliedStatus.FailedToApply;
            }

            return BaselineAppliedStatus.AlreadyApplied;
        }

        /// <inheritdoc/>
        public bool BackupPolicies()
        {
            // Returns true without doing any work.
            return true;
        }

        /// <inheritdoc/>
        public void RestorePolicies(bool hasActiveUserSession, bool restoreOnlyUserPolicies)
        {
            // Machine policies are reverted unless restoreOnlyUserPolicies is true, and user
            // policies are reverted only when a user session is active. Both runs pass empty
            // content with revertLatest left false. There is no catch block, so exceptions reach
            // the caller.
            this.UpdateProcessNameToRegistry();
            if (!restoreOnlyUserPolicies)
            {
                this.ApplyPolicySettings(true, string.Empty);
            }

            if (hasActiveUserSession)
            {
                this.ApplyPolicySettings(false, string.Empty);
            }

            this.DeleteProcessNameFromRegistry();
        }

        /// <inheritdoc/>
        public void CleanUpFolders(PayloadResult baseline)
        {
            try
            {
                // For example, a uuid of abc gives C:\Agent\Baseline\abc, and the UEM folder is
                // that path plus "_UEM".
                string baselinePath = Path.Combine(Path.Combine(this.helper.AgentBinaryPath, "Baseline"), baseline.BaselineUuid.ToString());
                string uemPath = baselinePath + "_UEM";
                if (this.fileSystemWrapper.IsDirectoryExists(uemPath))
                {
                    // The UEM folder is deleted first and then the uuid folder. A failure in
                    // either step is logged and never thrown.
                    this.fileSystemWrapper.DeleteDirectory(uemPath, true);
                }

                if (this.fileSystemWrapper.IsDirectoryExists(baselinePath))
                {
                    this.fileSystemWrapper.DeleteDirectory(baselinePath, true);
                }
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Failed to clean up admx folder.");
            }
        }

        /// <inheritdoc/>
        public bool CreateIntermediateBackUp(PayloadResult baseline)
        {
            // Returns true without doing any work.
            return true;
        }

        /// <inheritdoc/>
        public bool RestoreIntermediateBackUp(PayloadResult baseline)
        {
            try
            {
                this.UpdateProcessNameToRegistry();
                // Only modes whose applied flag ApplyPolicies set are reverted, and revertLatest
                // is true in both calls.
                if (baseline.IsAdmxMachinePoliciesApplied)
                {
                    this.ApplyPolicySettings(true, string.Empty, true);
                }

                if (baseline.IsAdmxUserPoliciesApplied)
                {
                    this.ApplyPolicySettings(false, string.Empty, true);
                }

                this.DeleteProcessNameFromRegistry();
            }
            catch (Exception ex)
            {
                // Only the exception message is logged. The registry value written above may
                // remain when the failure happens before the delete step.
                this.logger.LogError(ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Apply policy settings in user and machine policy mode.
        /// </summary>
        /// <param name="isMachinePolicy">isMachinePolicy.</param>
        /// <param name="policyContent">policyContent.</param>
        /// <param name="revertLatest">revertLatest.</param>
        /// <returns>Boolean.</returns>
        public bool ApplyPolicySettings(bool isMachinePolicy, string policyContent, bool revertLatest = false)
        {
            // The OS architecture name picks the subfolder: an X64 machine looks in UEM\X64 first.
            // If the executable is not there, the X86 folder is used.
            string uemApplyFilePath = Path.Combine(this.helper.AgentBinaryPath, $"UEM\\{RuntimeInformation.OSArchitecture}\\UEMBaselines.exe");
            if (!this.fileSystemWrapper.IsFileExists(uemApplyFilePath))
            {
                uemApplyFilePath = Path.Combine(this.helper.AgentBinaryPath, "UEM\\X86\\UEMBaselines.exe");
                if (!this.fileSystemWrapper.IsFileExists(uemApplyFilePath))
                {
                    // When neither path exists, the message names only the X86 path.
                    throw new FileNotFoundException($"UEM executable file does not exist in the path {uemApplyFilePath}");
                }
            }

            string sessionId = string.Empty;
            if (!isMachinePolicy)
            {
                // Machine mode passes an empty session id to the helper. User mode needs a session
                // id and fails without one.
                sessionId = this.helper.GetUserSessionId();
                if (string.IsNullOrEmpty(sessionId))
                {
                    throw new InvalidOperationException("Cannot apply user policy settings without a logged in user.");
                }
            }

            this.logger.LogDebug("Policy settings are applied in Machine mode {isMachinePolicy}", isMachinePolicy.ToString());

            // The return value is whatever the helper reports for the UEM process run.
            return this.baselineHelper.ExecuteUemProcessWithPipeStream(policyContent, sessionId, uemApplyFilePath, isMachinePolicy, revertLatest);
        }

        private void UpdateProcessNameToRegistry()
        {
            string currentProcessName = this.baselineHelper.GetCurrentProcessName();
            string processPath;

            // The view follows the OS bitness rather than the process bitness, so a 32-bit process
            // on a 64-bit OS still writes to the 64-bit view.
            RegistryView registryView = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
            using (RegistryKey localKey = this.registryManager.OpenBaseKey(RegistryHive.LocalMachine, registryView))
            {
                // The key is opened for writing, or created when it is absent.
                using (RegistryKey mainKey = this.registryManager.OpenSubKey(localKey, "SOFTWARE\\LANVAREN\\Baselines", true) ?? this.registryManager.CreateSubKey(localKey, "SOFTWARE\\LANVAREN\\Baselines"))
                {
                    // Only two process names map to an executable under AgentBinaryPath. Any other
                    // name is logged and the method returns without writing, so the executable
                    // runs without the value.
                    switch (currentProcessName)
                    {
                        case "AWProcessCommands":
                            processPath = Path.Combine(this.helper.AgentBinaryPath, "AWProcessCommands.exe");
                            break;
                        case "TaskScheduler":
                            processPath = Path.Combine(this.helper.AgentBinaryPath, "TaskScheduler.exe");
                            break;
                        default:
                            this.logger.LogInformation("Process {processName} not allowed for applying UEM baseline ", currentProcessName);
                            return;
                    }

                    // This is the value that DeleteProcessNameFromRegistry later removes.
                    this.registryManager.SetValue(mainKey, "CallingProcessName", processPath);
                }
            }
        }

        private void DeleteProcessNameFromRegistry()
        {
            try
            {
                RegistryView registryView = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;

                using (RegistryKey localKey = this.registryManager.OpenBaseKey(RegistryHive.LocalMachine, registryView))
                {
                    // The key is opened but never created. A missing key means there is nothing to
                    // delete.
                    using (RegistryKey mainKey = this.registryManager.OpenSubKey(localKey, "SOFTWARE\\LANVAREN\\Baselines", true))
                    {
                        if (mainKey != null)
                        {
                            this.registryManager.DeleteValue(mainKey, "CallingProcessName", false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed so that the cleanup never fails the apply or
                // restore that called it.
                this.logger.LogError(ex, "Exception when deleting process name from Registry");
            }
        }

        /// <summary>
        /// hasMachinePolicy selects which one of the two flags receives the status, and the other
        /// flag is left untouched.
        /// </summary>
        private void UpdateAdmxPolicyAppliedStatus(bool hasMachinePolicy, PayloadResult baseline, bool status)
        {
            if (hasMachinePolicy)
            {
                baseline.IsAdmxMachinePoliciesApplied = status;
            }
            else
            {
                baseline.IsAdmxUserPoliciesApplied = status;
            }
        }
    }
}
