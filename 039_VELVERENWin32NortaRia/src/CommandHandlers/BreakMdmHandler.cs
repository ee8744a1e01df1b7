/*
 * Carries out the Break MDM command, which unenrolls the device and tears down the agent's
 * presence on it. Every step runs from ProcessCommandAsync in a fixed order. A three-entry
 * retention dictionary (KeepProfiles, KeepBaselines, KeepHub) is built once from the host type,
 * the command-line flags and an optional policy registry key. It is then passed to the helpers,
 * which use it to choose between deleting and only emptying. If a SystemEncryption value is still
 * present, registry removal, data-folder deletion and the final uninstall or restart are skipped,
 * and a marker value is left behind instead.
 */
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.NortaRia.CommandHandlers.Helpers;
using VELVEREN.Win32.NortaRia.Profiles.Handlers;
using VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers;
using VELVEREN.Win32.BaselineGPO.Interface;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.AdvancedRemoteManagement;
using VELVEREN.Win32.Utilities.Dem;
using VELVEREN.Win32.Utilities.EnrollmentStatusManager;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Helper;
using VELVEREN.Win32.Utilities.Platforms.Windows.GenericHelper;
using VELVEREN.Win32.Utilities.RegistryManager;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Core.Business;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Common.Extensions;
using EvviNo.Hub.Win32Agent.AppXBusiness.HubUI;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.CbLauncherIntegration.Execution;

namespace VELVEREN.Win32.NortaRia.CommandHandlers
{
    /// <summary>
    /// Handler for Break MDM command.
    /// </summary>
    public class BreakMdmHandler : IBreakMdmHandler
    {
        /// <summary>
        /// Injected collaborators, all readonly and set only in the constructor; the private
        /// helpers below reach the registry, file system, processes and settings store only through
        /// these.
        /// </summary>
        private readonly IHelper helper;
        private readonly IIpcHelper ipcHelper;
        private readonly IFileSystemWrapper fileSystemWrapper;
        private readonly IThirdPartyRemoteManagementHelper thirdPartyRemoteManagementHelper;
        private readonly IProfileHelper profileHelper;
        private readonly IProcessHelper processHelper;
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly IEncryptionProfileHandler encryptionProfileHandler;
        private readonly IProvisionJobHandler provisionJobHandler;
        private readonly IBaselineClient baselineClient;
        private readonly IUnenrollmentNotificationHelper unenrollmentNotificationHelper;
        private readonly IStopAgentHelper stopAgentHelper;
        private readonly IRegistryManager registryManager;
        private readonly ICbLauncherExecutionHelper cbLauncherExecutionHelper;
        private readonly IFeatureHelper featureHelper;
        private readonly IEnrollmentStatusManager enrollmentStatusManager;
        private readonly ILogger<BreakMdmHandler> logger;
        private readonly IManageHubUiUwpApp manageHubUiUwpApp;
        private readonly IArgumentHelper argumentHelper;
        private readonly ISfdUtility sfdUtility;
        private readonly IDemUtility demUtility;

        /// <summary>
        /// Initializes the instance of MDM Handler.
        /// </summary>
        public BreakMdmHandler(IHelper helper, IIpcHelper ipcHelper, IFileSystemWrapper fileSystemWrapper, IThirdPartyRemoteManagementHelper thirdPartyRemoteManagementHelper, IProfileHelper profileHelper, IProcessHelper processHelper, IAgentSettingBusiness agentSettingBusiness, IEncryptionProfileHandler encryptionProfileHandler, IProvisionJobHandler provisionJobHandler, IBaselineClient baselineClient, IUnenrollmentNotificationHelper unenrollmentNotificationHelper, IStopAgentHelper stopAgentHelper, IRegistryManager registryManager, ICbLauncherExecutionHelper cbLauncherExecutionHelper, IFeatureHelper featureHelper, IEnrollmentStatusManager enrollmentStatusManager, ILogger<BreakMdmHandler> logger, IManageHubUiUwpApp manageHubUiUwpApp, IArgumentHelper argumentHelper, ISfdUtility sfdUtility, IDemUtility demUtility)
        {
            // Assigns each dependency as given; the constructor does no other work, so all side
            // effects start in ProcessCommandAsync.
            this.helper = helper;
            this.ipcHelper = ipcHelper;
            this.fileSystemWrapper = fileSystemWrapper;
            this.thirdPartyRemoteManagementHelper = thirdPartyRemoteManagementHelper;
            this.profileHelper = profileHelper;
            this.processHelper = processHelper;
            this.agentSettingBusiness = agentSettingBusiness;
            this.encryptionProfileHandler = encryptionProfileHandler;
            this.provisionJobHandler = provisionJobHandler;
            this.baselineClient = baselineClient;
            this.unenrollmentNotificationHelper = unenrollmentNotificationHelper;
            this.stopAgentHelper = stopAgentHelper;
            this.registryManager = registryManager;
            this.cbLauncherExecutionHelper = cbLauncherExecutionHelper;
            this.featureHelper = featureHelper;
            this.enrollmentStatusManager = enrollmentStatusManager;
            this.logger = logger;
            this.manageHubUiUwpApp = manageHubUiUwpApp;
            this.argumentHelper = argumentHelper;
            this.sfdUtility = sfdUtility;
            this.demUtility = demUtility;
        }

        /// <summary>
        /// Process the Break MDM command using command details
        /// </summary>
        /// <param name="commandDetails">command details containing MDM command.</param>
        /// <returns>Task of Execution Result.</returns>
        public async Task<ExecutionResult> ProcessCommandAsync(ProcessCommandEntity commandDetails)
        {
            // One catch-all wraps the whole sequence, so an exception from any step that has no
            // local handler ends the remaining steps and produces the failure result below.
            try
            {
                logger.LogInformation("BreakMdmHandler: Triggering Break MDM of Hub.");

                // Check for Decryption after Unmanaging Flow
                var encryptionStillPresent = registryManager.HasValue("SOFTWARE\\LANVAREN\\SystemEncryption", "EncryptionType", RegistryView.Registry64);
                // The value is read from the 64-bit registry view; the result is kept in
                // encryptionStillPresent and decides three later branches: registry cleanup, the
                // early return, and the data-folder deletion.
                if (encryptionStillPresent)
                {
                    logger.LogWarning("BreakMdmHandler: Encryption is still present. Will not uninstall.");
                    // Writes the string "1" as a marker under the same SystemEncryption key; later
                    // steps in this method leave that subkey in place while encryptionStillPresent
                    // is true.
                    registryManager.SetValue<string>("SOFTWARE\\LANVAREN\\SystemEncryption", "NeedUninstallAfterDecryption", "1");
                }

                // Stop IPC server and process command.
                var ipcEntity = new IpcEntity { IpcTypes = IpcTypes.Stop };
                // Awaited before any teardown starts, so the Stop request has been handed to the
                // IPC helper before services and processes are killed.
                await ipcHelper.DelegateToIpcAsync(ipcEntity).ConfigureAwait(false);

                // Determine default resource retention from the host type
                var agentHostType = await enrollmentStatusManager.GetAgentHostTypeAsync().ConfigureAwait(false);
                // Defaults come from the host type alone; for the matching AgentHostType the flags
                // start as KeepProfiles=true, KeepBaselines=true, KeepHub=false, and for any other
                // host all three start false, with KeepHub never defaulting to true.
                var resourceRetentionFlags = new Dictionary<string, bool>
                {
                    ["KeepProfiles"] = agentHostType == AgentHostType.EvviNo,
                    ["KeepBaselines"] = agentHostType == AgentHostType.EvviNo,
                    ["KeepHub"] = false
                };

                // Extract Flags from Command Line Arguments
                var arguments = argumentHelper.ProcessCommandLineArguments(commandDetails.CommandPayload);
                // Payload flags are parsed into a dictionary and logged as "[key: value]" pairs;
                // force-uninstall and msiexecuninstall are then each treated as on only when
                // present and IsSet() returns true for their value.
                logger.LogDebug(
                    "Unenrollment Flags: {Flags}",
                    string.Join(", ", arguments.Select(kvp => $"[{kvp.Key}: {kvp.Value}]"))
                    );

                // Handle Force Uninstall Flag
                var isForceUninstall = arguments.TryGetValue("force-uninstall", out var forceUninstallValue) && forceUninstallValue.IsSet();

                // Handle MsiExecUninstall Flag
                var isMsiExecUninstall = arguments.TryGetValue("msiexecuninstall", out var msiExecUninstallValue) && msiExecUninstallValue.IsSet();

                // Update resource retention flags if necessary
                PopulateResourceRetentionFlags(agentHostType, resourceRetentionFlags, isForceUninstall || isMsiExecUninstall);
                // Either flag disables KeepHub inside PopulateResourceRetentionFlags, because
                // their OR is passed as its isForceUninstall argument; the final flags are logged
                // here in the same "[key: value]" form.
                logger.LogDebug(
                    "BreakMdmHandler: {ResourceRetentionFlags}",
                    string.Join(
                        ", ",
                        resourceRetentionFlags.Select(kvp => $"[{kvp.Key}: {kvp.Value}]")
                        )
                    );

                // Uninstall SFD VPN if required
                if (resourceRetentionFlags["KeepHub"] && !isMsiExecUninstall)
                {
                    // Forget() starts the SFD uninstall without awaiting it, so it runs alongside
                    // the remaining steps and its outcome is not observed here; it only starts
                    // when the hub is kept and the run is not an msiexec uninstall.
                    sfdUtility.UninstallSfdAsync().Forget();
                }

                // Uninstall DEM only if no standalone DEM client is detected
                if (!demUtility.IsStandaloneDemDetected())
                {
                    // Also started without awaiting; the DEM uninstall starts only when
                    // IsStandaloneDemDetected returns false.
                    demUtility.UninstallDemAsync().Forget();
                }
                else
                {
                    // With standalone DEM present, nothing is uninstalled and only this
                    // informational line is logged.
                    logger.LogInformation("Standalone DEM configuration detected; skipping DEM uninstall.");
                }

                // Stop the agent service and the native enrollment process
                await stopAgentHelper.StopAgentServiceAsync(20).ConfigureAwait(false);
                // The agent service is stopped first with the argument 20, then the
                // NativeEnrollment process is killed by name; both are awaited before profile
                // handling begins.
                await processHelper.KillProcessAsync("NativeEnrollment").ConfigureAwait(false);

                // Process InProgress BitlockerProfile
                await HandleInProgressBitlockerProfileAsync().ConfigureAwait(false);

                // Handle Profiles and Baselines Removal
                await HandleProfilesAndBaselinesRemovalAsync(resourceRetentionFlags).ConfigureAwait(false);

                // Unregister Third Party Remote Management
                await thirdPartyRemoteManagementHelper
                .UnRegisterThirdPartyRemoteManagementAsync(CancellationToken.None)
                .ConfigureAwait(false);

                // Execute CbLauncher cleanup
                ExecuteCbLauncherCleanup();

                // Uninstall all files and actions
                await provisionJobHandler.UnInstallAllFilesAndActionsAsync().ConfigureAwait(false);

                // Notify servers of the unenrollment
                await unenrollmentNotificationHelper.NotifyUnenrollmentToServerAsync().ConfigureAwait(false);

                // Handle UI unenrollment
                await HandleUiUnEnrolmentAsync(resourceRetentionFlags).ConfigureAwait(false);

                // Remove startup registry
                RemoveStartupRegistry();

                // Kill additional processes
                await processHelper.KillProcessAsync("Win32AgentIPC").ConfigureAwait(false);
                // The updater process is killed before StopRestServerAsync, and the application
                // manager and ACM client processes after it.
                await processHelper.KillProcessAsync("VELVEREN.WinPC.Updater").ConfigureAwait(false);

                // Stop rest server
                await StopRestServerAsync().ConfigureAwait(false);

                // These two kills run after the REST server step, which swallows its own errors,
                // so they still run if that step fails.
                await processHelper.KillProcessAsync("ApplicationManagerWin32").ConfigureAwait(false);
                await processHelper.KillProcessAsync("AWACMClient").ConfigureAwait(false);

                // Stop User IPC
                await stopAgentHelper.StopUserIpcAsync().ConfigureAwait(false);
                // Skipping this while encryption remains keeps the SystemEncryption subkey,
                // including the marker written earlier; RemoveLanvarenRegistry's subkey loop would
                // otherwise delete it.
                if (!encryptionStillPresent)
                {
                    // Remove Lanvaren registries
                    RemoveLanvarenRegistry(resourceRetentionFlags);
                }

                // Handle application folders based on retention flags
                HandleApplicationFolders(resourceRetentionFlags);

                // Delete legacy components
                DeleteLegacyComponents();
                // The passcode configuration files are removed only when profiles are not
                // retained, so with the default flags for the matching host type they stay.
                if (!resourceRetentionFlags["KeepProfiles"])
                {
                    DeletePasscodeProfileConfigFiles();
                }

                // OpenSSL libraries and the notifier start-menu folder go only when the hub itself
                // is being removed, since a kept hub still lives in the same binary folder.
                if (!resourceRetentionFlags["KeepHub"])
                {
                    // Remove OpenSSL Dlls
                    RemoveOpenSslDlls();

                    // Remove start menu shortcuts
                    DeleteStartMenuFolder();
                }

                // With encryption still present the method stops here and still reports Completed;
                // the data folder, the DM-unenrollment wait and the final uninstall or restart are
                // all skipped.
                if (encryptionStillPresent)
                {
                    return new ExecutionResult { ExecutionStatus = ExecutionStatus.Completed };
                }

                // Delete the HubFiles folder
                await helper.DeleteDataFolderAsync().ConfigureAwait(false);

                // Check if DM unenrolled for 20s and return
                await CheckIfDMUnEnrolledAsync().ConfigureAwait(false);

                // Reached after the data folder is deleted and the DM wait has finished; when
                // invoked through msiexec the uninstall-or-restart step is skipped, so the hub
                // uninstaller is not triggered.
                if (isMsiExecUninstall)
                {
                    // skip publishing MDM unenrolled event when uninstalling hub from control panel
                    return new ExecutionResult { ExecutionStatus = ExecutionStatus.Completed };
                }

                // The last step either uninstalls the hub or clears device identifiers and
                // restarts the service, chosen by KeepHub.
                await ProcessAgentUninstallOrCleanupAsync(resourceRetentionFlags).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                // Ensure no exception  occurs to listen, it should end the execution
                logger.LogError(exception, "Exception during BreakMdmHandler.");
                // Returns an ExecutionResult whose ExecutionStatus is not set, unlike the
                // Completed results on every other path; the finally block still logs.
                return new ExecutionResult();
            }
            finally
            {
                // Runs on every exit path, including the early returns and the exception path.
                logger.LogInformation("Finished processing break MDM command.");
            }

            // Reached only when no early return fired and nothing threw.
            return new ExecutionResult { ExecutionStatus = ExecutionStatus.Completed };
        }

        /// <summary>
        /// Handles the cleanup or deletion of application folders based on retention flags.
        /// </summary>
        /// <param name="resourceRetentionFlags">Dictionary containing resource retention flags.</param>
        private void HandleApplicationFolders(Dictionary<string, bool> resourceRetentionFlags)
        {
            // Removing the hub deletes folders outright; keeping it empties the temp and cache
            // folders but leaves them and the update folders, shortcuts and updater in place.
            if (!resourceRetentionFlags["KeepHub"])
            {
                // Delete the UpdateFolder and updater components (hub updates)
                DeleteUpdateFolderAndUpdaterComponents();

                // Remove Application Manager shortcuts
                RemoveApplicationShortcuts();

                // Delete the temporary files saved in Temp folder
                DeleteTempFolder();

                // Delete Cache for Application Manager and UEM Application
                DeleteCacheFolder();
            }
            else
            {
                // Empty the temp files
                EmptyTempFolder();

                // Empty Cache for Application Manager and UEM Application
                EmptyCacheFolder();
            }
        }

        /// <summary>
        /// Initiate Uninstallation of Agent.
        /// </summary>
        public void UninstallAgent()
        {
            // Public entry point that asks the helper to uninstall the program registered under
            // this installer display name; it is called from ProcessAgentUninstallOrCleanupAsync
            // only when KeepHub is false.
            helper.UninstallProgram("EvviNo Intelligent Hub Installer");
        }

        /// <summary>
        /// Replaces specific portion of Path with specified profile.
        /// </summary>
        /// <param name="path">Path to perform modification</param>
        /// <param name="profile">profile to replace with</param>
        /// <returns></returns>
        private static string ReplaceUserProfile(string path, string profile)
        {
            // Swaps the third backslash-separated segment, so "C:\Users\One" with profile "Two"
            // becomes "C:\Users\Two"; a path with fewer than three segments throws
            // IndexOutOfRangeException.
            string[] subDirectories = path.Split('\\');
            subDirectories[2] = profile;
            return string.Join("\\", subDirectories);
        }

        /// <summary>
        /// Initiates Ui Headless Process and Db Cleanup.
        /// </summary>
        /// <returns></returns>
        private async Task HandleUiUnEnrolmentAsync(Dictionary<string, bool> resourceRetentionFlags)
        {
            // UI cleanup happens only when the hub is kept and the HeadlessUi feature key reads
            // false (false is also its default); if the hub is being removed, this method does
            // nothing.
            if (resourceRetentionFlags["KeepHub"] && !featureHelper.GetFeatureKeyValue("HeadlessUi", false))
            {
                // The UI app is stopped before its database files are deleted, and both calls are
                // awaited in that order.
                await manageHubUiUwpApp.StopHubUiAsync(false).ConfigureAwait(false);
                await DeleteHubUiDbAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Handles Profiles and Baseline Removal if Required
        /// </summary>
        /// <returns></returns>
        private async Task HandleProfilesAndBaselinesRemovalAsync(Dictionary<string, bool> resourceRetentionFlags)
        {
            // Four cases follow: keep both returns at once; drop profiles only reapplies
            // baselines; drop baselines only reinstalls ADMX profiles; drop both uninstalls both
            // with no reapply.
            var retainProfiles = resourceRetentionFlags["KeepProfiles"];
            var retainBaselines = resourceRetentionFlags["KeepBaselines"];

            if (retainProfiles && retainBaselines)
            {
                // Nothing to do
                return;
            }


            if (!retainProfiles)
            {
                // Profiles are handled before baselines, so in the drop-both case all profiles are
                // uninstalled first and then all baselines.
                await profileHelper.UninstallAllProfilesAsync().ConfigureAwait(false);

                // Process Baselines for restoring Resources if GPO Profiles Removed
                if (retainBaselines)
                {
                    logger.LogDebug("Reapplying baselines as part of resource retention.");
                    // Calls ProcessHandlersAsync with true to restore baseline resources that
                    // removing profiles may have reverted.
                    await baselineClient.ProcessHandlersAsync(true).ConfigureAwait(false);
                }
            }

            if (!retainBaselines)
            {
                // Baselines are removed here; when profiles are kept, ADMX profiles are
                // reinstalled right after.
                await baselineClient.UninstallAllBaselinesAsync().ConfigureAwait(false);

                // Process Profiles for restoring Resources if Policy Removed
                if (retainProfiles)
                {
                    logger.LogDebug("Reinstalling ADMX profiles as part of resource retention.");
                    // Reinstalls only the ADMX profiles, so resources set by those profiles that
                    // the baseline removal cleared are set again.
                    await profileHelper.ReinstallAllAdmxProfilesAsync().ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Handle In-Progress BitlockerProfile
        /// </summary>
        /// <returns></returns>
        private async Task HandleInProgressBitlockerProfileAsync()
        {
            logger.LogInformation("BreakMdmHandler: Processing InProgress BitlockerProfile.");
            try
            {
                // The setting value must equal "true" ignoring case; a missing setting (null
                // response) or any other value leaves the encryption profile alone.
                var response = await agentSettingBusiness.GetSettingsAsync("IsBitlockerProfileBeingInstalled").ConfigureAwait(false);
                if (response is not null && response.Value.Equals("true", StringComparison.OrdinalIgnoreCase))
                {
                    logger.LogInformation("BitLocker Profile installation is Interrupted by Uninstall Command. Forcing BitLocker profile to uninstall.");
                    // Passes string.Empty to UnInstallProfileAsync as its argument.
                    await encryptionProfileHandler.UnInstallProfileAsync(string.Empty).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so a failed BitLocker cleanup never stops the
                // rest of the unenroll sequence.
                logger.LogError(ex, "BreakMdmHandler: Failed to Uninstall BitLocker Profile.");
            }
        }

        /// <summary>
        /// Removes OpenSSL dlls
        /// </summary>
        private void RemoveOpenSslDlls()
        {
            logger.LogInformation("BreakMdmHandler: Removing OpenSsl Libraries.");
            // All four paths are in AgentBinaryPath and are removed in one DeleteFiles call; there
            // is no local catch, so a failure goes to ProcessCommandAsync's handler.
            var file1 = Path.Combine(helper.AgentBinaryPath, "libeay32.dll");
            var file2 = Path.Combine(helper.AgentBinaryPath, "ssleay32.dll");
            var file5 = Path.Combine(helper.AgentBinaryPath, "ManagedOpenSsl.dll");
            var file6 = Path.Combine(helper.AgentBinaryPath, "ManagedOpenSsl.xml");
            string[] pathList = {
                file1,
                file2,
                file5,
                file6
            };
            fileSystemWrapper.DeleteFiles(pathList);
        }

        /// <summary>
        /// Deletes the passcode policy temporary files.
        /// </summary>
        private void DeletePasscodeProfileConfigFiles()
        {
            logger.LogInformation("BreakMdmHandler: Deleting Passcode Profile Configurations.");
            // Two files in AgentBinaryPath are deleted together; like the OpenSSL step, this
            // method has no local catch.
            var file1 = Path.Combine(helper.AgentBinaryPath, "profile.cfg");
            var file5 = Path.Combine(helper.AgentBinaryPath, "secedit.sdb");
            string[] pathList = {
                file1,
                file5
            };
            fileSystemWrapper.DeleteFiles(pathList);
        }

        /// <summary>
        /// Removes DB key registry.
        /// </summary>
        private void RemoveDbKeyRegistry()
        {
            logger.LogInformation("BreakMdmHandler: Deleting Db keys.");
            // These three values sit directly on the root key, not in a subkey, so
            // RemoveLanvarenRegistry's subkey loop does not remove them and they need separate
            // calls.
            registryManager.DeleteValue("SOFTWARE\\LANVAREN", "awsecure", false);
            registryManager.DeleteValue("SOFTWARE\\LANVAREN", "awsecureV2", false);
            registryManager.DeleteValue("SOFTWARE\\LANVAREN", "Messaging", false);
        }

        /// <summary>
        /// Deletes the update folder that contains updater components
        /// </summary>
        private void DeleteUpdateFolderAndUpdaterComponents()
        {
            logger.LogInformation("BreakMdmHandler: Deleting Update Folder and Updater Components.");
            try
            {
                // Both deletions share one try, so if the updates folder throws, the updater
                // folder is left and the exception is only logged.
                fileSystemWrapper.DeleteDirectory(helper.AgentUpdatesPath, true, false);
                fileSystemWrapper.DeleteDirectory(helper.AgentUpdaterPath, true, false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "BreakMdmHandler: Exception deleting update folder.");
            }
        }

        /// <summary>
        /// Deletes the legacy components EnrollWindows.exe
        /// </summary>
        private void DeleteLegacyComponents()
        {
            logger.LogInformation("BreakMdmHandler: Deleting Legacy Components.");
            try
            {
                // Runs on every path that reaches this point, regardless of retention flags; it
                // deletes a single executable from AgentBinaryPath.
                fileSystemWrapper.DeleteFile(helper.AgentBinaryPath, "EnrollWindows.exe", false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "BreakMdmHandler: Exception deleting legacy components.");
            }
        }

        /// <summary>
        /// Deletes Start Menu Folder
        /// </summary>
        private void DeleteStartMenuFolder()
        {
            logger.LogInformation("BreakMdmHandler: Deleting Start Menu Folder.");
            try
            {
                // Delete the notifier start menu folder
                var defaultItemsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms),
                    "EvviNo Notifier");
                // Deletes the notifier folder under the all-users Programs folder
                // (SpecialFolder.CommonPrograms), passing true and false to DeleteDirectory.
                fileSystemWrapper.DeleteDirectory(defaultItemsFolder, true, false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "BreakMdmHandler: Exception deleting start menu shortcuts.");
            }
        }

        /// <summary>
        /// Removes Application Shortcuts
        /// </summary>
        private void RemoveApplicationShortcuts()
        {
            logger.LogInformation("BreakMdmHandler: Removing Application Manager Shortcuts.");
            try
            {
                // Shortcuts are looked for in the all-users desktop and the all-users Start Menu
                // Programs subfolder; the three deletions share one try, so an error stops the
                // later ones.
                var desktopShortcutFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory),
                    "ApplicationManager.lnk");
                fileSystemWrapper.DeleteFile(desktopShortcutFilePath, false);
                desktopShortcutFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu),
                    @"Programs\Lanvaren\ApplicationManager.lnk");
                fileSystemWrapper.DeleteFile(desktopShortcutFilePath, false);

                // Remove Toast notification shortcut
                fileSystemWrapper.DeleteFile(AgentConstants.NotificationShortcutFileName, false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "BreakMdmHandler: Exception while removing Application Manager shortcuts.");
            }
        }

        /// <summary>
        /// Removes Startup registry
        /// </summary>
        private void RemoveStartupRegistry()
        {
            // Eight Run values are removed from the native path; the next six calls repeat the six
            // BitLocker names under Wow6432Node, so HMacRequest and AwWin32WindowsStartUp are
            // removed only from the native Run key.
            registryManager.DeleteValue("Software\\Microsoft\\Windows\\CurrentVersion\\Run", "HMacRequest", false);
            registryManager.DeleteValue("Software\\Microsoft\\Windows\\CurrentVersion\\Run", "AwWin32WindowsStartUp", false);
            registryManager.DeleteValue("Software\\Microsoft\\Windows\\CurrentVersion\\Run", "BitLockerUsedSpace", false);
            registryManager.DeleteValue("Software\\Microsoft\\Windows\\CurrentVersion\\Run", "BitLockerPreparation", false);
            registryManager.DeleteValue("Software\\Microsoft\\Windows\\CurrentVersion\\Run", "BitLockerMain", false);
            registryManager.DeleteValue("Software\\Microsoft\\Windows\\CurrentVersion\\Run", "BitLockerBasicProtectors", false);
            registryManager.DeleteValue("Software\\Microsoft\\Windows\\CurrentVersion\\Run", "BitLockerHardwareCheck", false);
            registryManager.DeleteValue("Software\\Microsoft\\Windows\\CurrentVersion\\Run", "BitLockerEncrypt", false);
            // These lines target the 32-bit redirected Run key, which holds separate entries from
            // the native key above.
            registryManager.DeleteValue("Software\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Run", "BitLockerUsedSpace", false);
            registryManager.DeleteValue("Software\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Run", "BitLockerPreparation", false);
            registryManager.DeleteValue("Software\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Run", "BitLockerMain", false);
            registryManager.DeleteValue("Software\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Run", "BitLockerBasicProtectors", false);
            registryManager.DeleteValue("Software\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Run", "BitLockerHardwareCheck", false);
            registryManager.DeleteValue("Software\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Run", "BitLockerEncrypt", false);
        }

        /// <summary>
        /// Resets Domain Join Registry keys to default state
        /// </summary>
        private void ResetDomainJoinConfigRegistryKeys()
        {
            try
            {
                // Ten domain-join values are deleted, then HasDomainJoinConfiguration is written
                // rather than deleted, leaving it as the string "False" after the reset.
                logger.LogDebug("BreakMdmHandler: Resetting domain join registry keys.");
                // Delete domain join configuration entries
                registryManager.DeleteValue("SOFTWARE\\LANVAREN", "OfflineDomainJoin", false);
                registryManager.DeleteValue("SOFTWARE\\LANVAREN", "DomainJoinConfigName", false);
                registryManager.DeleteValue("SOFTWARE\\LANVAREN", "DomainJoinType", false);
                registryManager.DeleteValue("SOFTWARE\\LANVAREN", "DomainName", false);
                registryManager.DeleteValue("SOFTWARE\\LANVAREN", "WorkGroup", false);
                registryManager.DeleteValue("SOFTWARE\\LANVAREN", "EnableAdminRights", false);
                registryManager.DeleteValue("SOFTWARE\\LANVAREN", "LocalUsername", false);
                registryManager.DeleteValue("SOFTWARE\\LANVAREN", "MachineNameFormat", false);
                registryManager.DeleteValue("SOFTWARE\\LANVAREN", "OrganizationUnit", false);
                registryManager.DeleteValue("SOFTWARE\\LANVAREN", "DomainJoinBlobGenerationRequestStatus", false);

                // Set HasDomainJoinConfiguration to "False"
                registryManager.SetValue<string>("SOFTWARE\\LANVAREN", "HasDomainJoinConfiguration", "False");
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "BreakMdmHandler: Exception occurred while resetting domain join registry keys.");
            }
        }

        /// <summary>
        /// Removes All resources from Lanvaren Registry
        /// </summary>
        private void RemoveLanvarenRegistry(Dictionary<string, bool> resourceRetentionFlags)
        {
            logger.LogInformation("BreakMdmHandler: Removing Lanvaren Registry.");
            try
            {
                // The root key is opened writable and disposed by the using declaration; if it
                // cannot be opened, the subkey loop is skipped but the later steps still run.
                using var rootKey = registryManager.OpenSubKey("SOFTWARE\\LANVAREN", true);
                if (rootKey is not null)
                {
                    var subKeys = registryManager.GetSubKeyNames(rootKey);
                    // With KeepHub the "Feature" subkey (matched ignoring case) is kept, so
                    // feature settings survive for the restarted agent; without KeepHub every
                    // subkey, Feature included, is deleted.
                    var subkeysToDelete = resourceRetentionFlags["KeepHub"] // Must Keep Hub
                        ? subKeys.Where(key => !key.Equals("Feature", StringComparison.OrdinalIgnoreCase)).ToArray()
                        : subKeys;

                    foreach (var subKey in subkeysToDelete)
                    {
                        registryManager.DeleteSubKeyTree(rootKey, subKey, false);
                    }
                }

                // Runs after the subkey loop and regardless of it; it covers values stored on the
                // root key itself.
                RemoveDbKeyRegistry();

                // Reset Domain Join Registry
                ResetDomainJoinConfigRegistryKeys();

                // If you don't delete these subkeys agent will try to use it during the new enrollment instead of using new API calls
                registryManager.DeleteSubKeyTree("SOFTWARE\\LANVAREN\\EnrollmentStatus", false);
                // These path-based deletions run even when the root key could not be opened,
                // because they do not depend on rootKey.
                registryManager.DeleteSubKeyTree("SOFTWARE\\LANVAREN\\Reassignment", false);
                registryManager.DeleteSubKeyTree("SOFTWARE\\LANVAREN\\Applications", false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "BreakMdmHandler: Exception when removing Lanvaren Registry.");
            }
        }

        /// <summary>
        /// Stops Rest Server
        /// </summary>
        private async Task StopRestServerAsync()
        {
            logger.LogInformation("BreakMdmHandler: Stopping Rest Server.");
            try
            {
                // The REST server process is killed first; if the FlexServerPort setting is
                // missing, the method returns before the netsh step and without deleting
                // flexSettings.conf.
                await processHelper.KillProcessAsync("AWRestServer").ConfigureAwait(false);
                var response = await agentSettingBusiness.GetSettingsAsync("FlexServerPort").ConfigureAwait(false);

                if (response is null)
                {
                    return;
                }

                // A non-numeric port also returns early, so a malformed setting leaves the
                // certificate binding and flexSettings.conf in place.
                if (!int.TryParse(response.Value, out var port))
                {
                    logger.LogWarning("BreakMdmHandler: Rest Server port setting is not a valid number.");
                    return;
                }

                using var netsh = new Process
                {
                    StartInfo = new ProcessStartInfo
                    {
                        WindowStyle = ProcessWindowStyle.Hidden,
                        UseShellExecute = false,
                        CreateNoWindow = true,
                        RedirectStandardOutput = true,
                        FileName = Path.Combine(helper.GetSystemDirectoryPath(), "cmd.exe"),
                        Arguments = $@"/c netsh http delete sslcert ipport=0.0.0.0:{port}"
                    }
                };

                processHelper.Start(netsh);

                // Read the Standard Output stream
                var output = await processHelper.GetProcessStdOutput(netsh).ReadToEndAsync().ConfigureAwait(false);
                logger.LogInformation("netsh output: {output}", output);

                // Wait for the process to exit
                await processHelper.WaitForProcessExitAsync("cmd", new[] { netsh }, CancellationToken.None).ConfigureAwait(false);

                // Delete file Flex Settings
                fileSystemWrapper.DeleteFile(helper.AgentBinaryPath, "flexSettings.conf", false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "BreakMdmHandler: Exception when stopping Rest Server.");
            }
        }

        /// <summary>
        /// Deletes Temp Folder
        /// </summary>
        private void DeleteTempFolder()
        {
            logger.LogInformation("BreakMdmHandler: Deleting Temp Folder.");
            try
            {
                // The folder is deleted recursively first, then a delete is attempted for
                // "\producterror.txt" under the same folder path.
                fileSystemWrapper.DeleteDirectory(helper.TempFolderPath(), true, false);
                fileSystemWrapper.DeleteFile(helper.TempFolderPath(), @"\producterror.txt", false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "BreakMdmHandler: Exception when deleting temp folder.");
            }
        }

        /// <summary>
        /// Deletes Cache Folder
        /// </summary>
        private void DeleteCacheFolder()
        {
            // Delete Cache for Application Manager and UEM Application
            logger.LogInformation("BreakMdmHandler: Deleting Cache Folder.");
            // Unlike DeleteTempFolder there is no local catch, so a failure here goes to
            // ProcessCommandAsync's handler and ends the remaining steps.
            fileSystemWrapper.DeleteDirectory(helper.CacheFolderPath, true, false);
        }

        /// <summary>
        /// Starts CbLauncher with the cleanup command.
        /// </summary>
        private void ExecuteCbLauncherCleanup()
        {
            try
            {
                logger.LogInformation("Start CbLauncher with CLEANUP Command");
                // Starts the cleanup with the value 300000; any exception is logged and swallowed
                // so the unenroll sequence continues.
                cbLauncherExecutionHelper.StartCbLauncherCleanup(300000);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception");
            }
        }

        /// <summary>
        /// Delete Hub UI Db File
        /// </summary>
        private async Task DeleteHubUiDbAsync()
        {
            // The current user's home directory is read once and then used as a template;
            // ReplaceUserProfile swaps its third segment with each profile name to build every
            // user's path.
            var userHomeDirectory = await helper.GetUserHomeDirectoryAsync().ConfigureAwait(false);
            var userProfiles = helper.GetAllUserProfiles();
            // With no profiles, or a null list, nothing is deleted and only a warning is logged.
            if (userProfiles is null || userProfiles.Count == 0)
            {
                logger.LogWarning("BreakMdmHandler: User home directory is null or empty.");
                return;
            }


            foreach (var userProfile in userProfiles)
            {
                var userHomeDirectory1 = ReplaceUserProfile(userHomeDirectory, userProfile);
                
                // Builds the per-user LocalState folder for the hub UI package from the rewritten
                // home path and the fixed package folder name.
                var userHubUiDataDirectoryPath = Path.Combine(
                    userHomeDirectory1,
                    "Appdata", 
                    "Local", 
                    "Packages", 
                    "LanvaRenLLC.EvviNoIntelligentHubWinUI_htcwkw4rx2gx4", 
                    "LocalState");
                var hubUiLiteDbFileName = $"{userHubUiDataDirectoryPath}\\IntelligentHub.litedb";
                var copilotLiftedDb = $"{userHubUiDataDirectoryPath}\\KSAFJLEF";
                
                try
                {
                    logger.LogDebug("BreakMdmHandler: Attempting to clean up db file for Hub UI {HubUiLiteDbFileName}.", hubUiLiteDbFileName);
                    // The two files are deleted only when the LocalState folder exists; a missing
                    // folder is logged as a warning, not treated as an error.
                    if (fileSystemWrapper.IsDirectoryExists(userHubUiDataDirectoryPath))
                    {
                        logger.LogInformation("BreakMdmHandler: Deleting db file for Hub UI {HubUiLiteDbFileName}", hubUiLiteDbFileName);
                        fileSystemWrapper.DeleteFile(hubUiLiteDbFileName);
                        fileSystemWrapper.DeleteFile(copilotLiftedDb);
                    }
                    else
                    {
                        logger.LogWarning("BreakMdmHandler: Hub UI local application data directory does not exist {HubUserDataDirectory}.", userHubUiDataDirectoryPath);
                    }
                }
                catch (Exception ex)
                {
                    // Each profile has its own try, so a failed deletion for one user is logged
                    // and the loop moves on to the next profile.
                    logger.LogError(ex, "BreakMdmHandler: Failed to cleanup db file for Hub UI {HubUiLiteDbFileName}.", hubUiLiteDbFileName);
                }
            }
        }
        
        /// <summary>
        /// Final step of a completed unenroll: without KeepHub it triggers the hub uninstaller;
        /// with KeepHub it deletes the cached DeviceClientId and the awmdm value, then restarts the
        /// agent service.
        /// </summary>
        private async Task ProcessAgentUninstallOrCleanupAsync(Dictionary<string, bool> resourceRetentionFlags)
        {
            if (!resourceRetentionFlags["KeepHub"])
            {
                logger.LogInformation("BreakMdmHandler: Uninstalling Hub.");
                UninstallAgent();
            }
            else
            {
                logger.LogDebug("BreakMdmHandler: Clearing cached UDID");
                // Clears the MDM device client ID and the awmdm value so they do not remain after
                // the unenroll when the hub stays installed.
                registryManager.DeleteFromRegistry("SOFTWARE\\Microsoft\\Provisioning\\OMADM\\MDMDeviceID", "DeviceClientId");
                registryManager.DeleteFromRegistry("SOFTWARE\\LANVAREN", "awmdm");
            }

            // Repeats the KeepHub test, so the restart happens only on the keep-hub branch, after
            // the identifiers have been cleared.
            if (resourceRetentionFlags["KeepHub"])
            {
                logger.LogDebug("BreakMdmHandler: Restarting Agent");
                await stopAgentHelper.RestartAgentServiceAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Check if DM is unenrolledm if not wait for 20s, and then go ahead and uninstall
        /// </summary>
        private async Task CheckIfDMUnEnrolledAsync()
        {
            // Polls the OMA-DM enrolled state at most until 20 seconds have passed, then returns
            // whatever the state is; the caller continues either way.
            TimeSpan TotalDuration = TimeSpan.FromSeconds(20);

            Stopwatch stopwatch = Stopwatch.StartNew();

            // Wait while DM enrolled and elapsed time is less than 20 seconds
            while (helper.OmadmEnrolled && stopwatch.Elapsed < TotalDuration)
            {
                var remainingTime = TotalDuration - stopwatch.Elapsed;
                // The remaining time is logged as hh:mm:ss, so after 6 seconds it shows
                // "00:00:14".
                logger.LogInformation("Waiting {TimeRemaining} for DM unenrollment on Device", remainingTime.ToString(@"hh\:mm\:ss"));
                await Task.Delay(TimeSpan.FromSeconds(2)).ConfigureAwait(false); // Wait for 2 seconds
            }

            stopwatch.Stop();
        }

        /// <summary>
        /// Populates concerned resource retention flags if necessary
        /// </summary>
        /// <param name="hostType"></param>
        /// <param name="resourceRetentionFlags"></param>
        /// <param name="isForceUninstall"></param>
        private void PopulateResourceRetentionFlags(AgentHostType hostType, Dictionary<string, bool> resourceRetentionFlags, bool isForceUninstall)
        {
            // Process Command Line Flags only for HubOnly and feature on EvviNo Hosts
            if (hostType != AgentHostType.EvviNo && !featureHelper.GetFeatureKeyValue("ResourceRetention", false))
            {
                logger.LogDebug("BreakMdmHandler: {ResourceRetention} registry not set.", "ResourceRetention");
                return;
            }

            // The policy key is opened read-only and disposed by the using declaration; if it is
            // missing, all three flags keep their defaults.
            using var manageResourceKey = registryManager.OpenSubKey("SOFTWARE\\LanvaRen\\Policy\\ManageResources", false);
            if (manageResourceKey is null)
            {
                logger.LogDebug(
                    "BreakMdmHandler: {ManageResources} registry base key not found.",
                    "SOFTWARE\\LanvaRen\\Policy\\ManageResources"
                    );
                return;
            }

            // A value missing from the policy key falls back to the host-type default: true for
            // the matching host type, false for any other.
            resourceRetentionFlags["KeepProfiles"] = registryManager.GetValue(manageResourceKey, "KeepProfiles", hostType == AgentHostType.EvviNo);
            resourceRetentionFlags["KeepBaselines"] = registryManager.GetValue(manageResourceKey, "KeepBaselines", hostType == AgentHostType.EvviNo);
            // A set force flag makes KeepHub false whatever the registry says; otherwise KeepHub
            // is true only when the policy value is present and true, and it defaults to false.
            resourceRetentionFlags["KeepHub"] = !isForceUninstall && registryManager.GetValue(manageResourceKey, "KeepHub", false);
        }

        /// <summary>
        /// Empty Temp Folder
        /// </summary>
        private void EmptyTempFolder()
        {
            logger.LogInformation("BreakMdmHandler: Emptying Temp Folder.");
            try
            {
                // Used when the hub is kept: the temp folder's contents are removed but the folder
                // stays, and errors are logged.
                fileSystemWrapper.EmptyDirectory(helper.TempFolderPath(), false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "BreakMdmHandler: Exception when emptying temp folder.");
            }
        }

        /// <summary>
        /// Empty Cache Folder
        /// </summary>
        private void EmptyCacheFolder()
        {
            logger.LogInformation("BreakMdmHandler: Emptying Cache Folder.");
            // Empties the cache folder in place for a kept hub; there is no local catch, so a
            // failure goes to ProcessCommandAsync's handler.
            fileSystemWrapper.EmptyDirectory(helper.CacheFolderPath, false);
        }
    }
}
