/*
 * Runs on a minutely timer to decide whether the bundled MSI package should be installed, and runs
 * msiexec when it should. InstallAsync is the entry point: it requires hub delivery, or else a
 * server host plus a feature flag, and skips while an uninstall flag exists. It then locates the
 * bundled installer and weighs versions and a retry budget before InstallSfdAsync launches the
 * installer. The retry budget and the last attempted bundled version are stored as registry values
 * under the installer key, so they carry across timer ticks. Whenever further attempts cannot
 * help, the timer's events for this key are unsubscribed, which stops later ticks.
 */
using System;
using EvviNo.Hub.Shared;
using System.IO;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.TimerThread;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.Extensions;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.MSI;
using VELVEREN.Win32.Utilities.ProcessStartHelper;
using VELVEREN.Win32.Utilities.RegistryManager;
using VELVEREN.Win32.Utilities.UnifiedAppSample;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Core.Business;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using EvviNo.Hub.Common;
using EvviNo.Hub.Win32Agent.Business.Events.SfdDetails;
using EvviNo.Hub.Win32Agent.Common;

namespace VELVEREN.Win32.TaskScheduler.ExternalApps.Apps.Sfd
{
    /// <summary>
    /// Keeps no mutable fields of its own; all state that must survive between ticks lives in the
    /// registry and is reached through registryManager.
    /// </summary>
    internal class SfdInstaller : BaseExternalAppInstaller
    {
        /// <summary>
        /// Registry path read by IsSfdUninstallRunning; a value named by SfdUninstallFlag under it
        /// marks an uninstall in progress.
        /// </summary>
        public const string SfdRegistryPath = @"SOFTWARE\LanvaRenMDM";
        /// <summary>
        /// MSI public property appended to the msiexec command line only when unified app sampling
        /// is enabled; the doubled quotes produce REGCSP="no" in the argument string.
        /// </summary>
        private const string SfdNoCSPRegistration = @"REGCSP=""no""";
        /// <summary>
        /// Registry value name under SOFTWARE\LANVAREN\Installer holding the remaining attempt
        /// count, which starts at 5 and drops by one per failed run.
        /// </summary>
        private const string RemainingInstallAttemptsSetting = "RemainingSfdInstallAttemptsSetting";
        /// <summary>
        /// Registry value name holding the bundled version last considered for install; a newer
        /// bundled version resets the attempt count.
        /// </summary>
        private const string LastInstallAttemptedSfdVersion = "LastInstallAttemptedSfdVersion";
        private const string SfdUninstallFlag = "UninstallFlag";

        private readonly IHelper helper;
        private readonly ITimerTask timerTask;
        private readonly ISfdPathProvider sfdPathProvider;
        private readonly IProcessWrapper processWrapper;
        private readonly IMsiInProgress msiInProgress;
        private readonly IRegistryManager registryManager;
        private readonly IFeatureHelper featureHelper;
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly ISfdDetailsHandler sfdDetailsHandler;
        private readonly ILogger<SfdInstaller> logger;
        private readonly IDeployCommandExecutor deployCommandExecutor;
        private readonly ISfdUtility sfdUtility;
        private readonly IUnifiedAppSampleUtility unifiedAppSampleUtility;

        /// <summary>
        /// Key passed to timerTask.UnsubscribeAllEvents when this installer stops its own timer.
        /// </summary>
        public override VELVEREN.Win32.Agent.Entity.TimerThread.EventKey EventKey => VELVEREN.Win32.Agent.Entity.TimerThread.EventKey.Sfd;

        public SfdInstaller(IHelper helper, ISfdUtility sfdUtility, ITimerTask timerTask, ISfdPathProvider sfdPathProvider, IProcessWrapper processWrapper, IMsiInProgress msiInProgress, IRegistryManager registryManager, IFeatureHelper featureHelper, IAgentSettingBusiness agentSettingBusiness, IDeployCommandExecutor deployCommandExecutor, ISfdDetailsHandler sfdDetailsHandler, IUnifiedAppSampleUtility unifiedAppSampleUtility, ILogger<SfdInstaller> logger)
        {
            this.helper = helper;
            this.timerTask = timerTask;
            this.sfdPathProvider = sfdPathProvider;
            this.processWrapper = processWrapper;
            this.msiInProgress = msiInProgress;
            this.registryManager = registryManager;
            this.featureHelper = featureHelper;
            this.agentSettingBusiness = agentSettingBusiness;
            this.deployCommandExecutor = deployCommandExecutor;
            this.sfdUtility = sfdUtility;
            this.sfdDetailsHandler = sfdDetailsHandler;
            this.unifiedAppSampleUtility = unifiedAppSampleUtility;
            this.logger = logger;
        }

        /// <summary>
        /// The setting is read as a whole number of minutes, so "10" yields (Minutely, 10). A
        /// missing, blank or non-numeric value, or any thrown exception, falls back to (Minutely,
        /// 5); any parsed integer, including zero or a negative one, is returned unchanged.
        /// </summary>
        public override async Task<(Recurrence recurrence, int interval)> GetRecurrenceIntervalAsync()
        {
            try
            {
                var sfdInstallRetryIntervalConfig = await agentSettingBusiness.GetSettingsAsync("SfdInstallRetryInterval").ConfigureAwait(false);
                if (sfdInstallRetryIntervalConfig != null && !string.IsNullOrWhiteSpace(sfdInstallRetryIntervalConfig.Value) &&
                    int.TryParse(sfdInstallRetryIntervalConfig.Value, out var timerInterval))
                {
                    return (Recurrence.Minutely, timerInterval);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed while getting interval for SFD Installer.");
            }
            return (Recurrence.Minutely, 5);
        }

        public override async Task InstallAsync()
        {
            logger.LogInformation($"Validating SFD install");

            try
            {
                // When hub delivery is enabled, the server host and feature flag checks are
                // skipped. The flag is also passed on to decide where the installed version comes
                // from and whether details are reported after a successful install.
                var sfdDeliveryViaHubEnabled = await sfdUtility.IsSfdDeliveryViaHubEnabledAsync().ConfigureAwait(false);
                if (sfdDeliveryViaHubEnabled)
                {
                    logger.LogInformation($"Sfd delivery via hub is enabled on both server and device.");
                }
                else
                {
                    logger.LogInformation($"Sfd delivery via hub is not enabled.");

                    var isWindowsServer = await IsWindowsServerAsync().ConfigureAwait(false);
                    var isWindowsServerManagementFeatureEnabled = IsWindowsServerManagementFeatureEnabled();

                    // Without hub delivery both conditions are required; failing either
                    // unsubscribes the timer, so later ticks stop.
                    if (!isWindowsServer || !isWindowsServerManagementFeatureEnabled)
                    {
                        logger.LogInformation("Running on Windows Server: {runningOnServer}, ServerManagement feature flag: {isWindowsServerManagementFeatureEnabled}. SFD won't be instaled", isWindowsServer, isWindowsServerManagementFeatureEnabled);
                        UnsubscribeRegularTimer();
                        return;
                    }
                }

                // Returns without unsubscribing, so the next tick checks again once the uninstall
                // flag is gone.
                if (IsSfdUninstallRunning())
                {
                    logger.LogInformation("Detected SFD installer is running, waiting for it to complete.");
                    return;
                }

                var sfdInstallerPath = sfdPathProvider.GetSfdInstallerPath();

                // GetSfdInstallerPath returns an empty string both when the file is missing and
                // when it throws, so either case ends the timer.
                if (string.IsNullOrWhiteSpace(sfdInstallerPath))
                {
                    logger.LogInformation("SFD installer not found at: {SfdInstallerPath}", sfdInstallerPath);
                    UnsubscribeRegularTimer();
                    return;
                }

                var unifiedAppSamplingEnabled = await unifiedAppSampleUtility.IsUnifiedAppSamplingEnabledAsync().ConfigureAwait(false);

                logger.LogInformation("Unified App Sampling is {Status}.", unifiedAppSamplingEnabled ? "enabled" : "not enabled");

                // The stored count defaults to 5 when no registry value exists yet.
                int remainingSfdInstallRetryAttempts = GetRemainingInstallAttempts();
                var lastSfdInstalledOrRetriedVersion = GetLastInstallAttemptedSfdVersion();
                var bundledSfdVersion = sfdPathProvider.GetSfdInstallerVersion();

                if (!lastSfdInstalledOrRetriedVersion.Equals(bundledSfdVersion) && bundledSfdVersion.IsVersionGreaterOrEqual(lastSfdInstalledOrRetriedVersion))
                {
                    logger.LogInformation("Resetting the remainingSfdInstallRetry count as the last install attempted sfd version {lastRetriedSfdVersion} is different " +
                        "than the current bundledSfdVersion: {bundledSfdVersion}", lastSfdInstalledOrRetriedVersion, bundledSfdVersion);

                    remainingSfdInstallRetryAttempts = 5;

                    SetLastInstallAttemptedSfdVersion(bundledSfdVersion);
                }

                // This check also stops the timer when the budget is used up or the installed
                // version already matches or exceeds the bundled one.
                var isInstallRequired = await CheckWhetherInstallRequiredAsync(sfdDeliveryViaHubEnabled, remainingSfdInstallRetryAttempts, bundledSfdVersion).ConfigureAwait(false);

                if (!isInstallRequired)
                {
                    logger.LogInformation("SFD install not required");
                    return;
                }

                await InstallSfdAsync(sfdInstallerPath, remainingSfdInstallRetryAttempts, sfdDeliveryViaHubEnabled, unifiedAppSamplingEnabled).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to validate SFD install");
            }
        }

        /// <summary>
        /// Runs msiexec silently with the bundled package and records the outcome in the retry
        /// budget. Success restores the budget to 5 and, with hub delivery, reports the installed
        /// version; any other result lowers the stored budget by one.
        /// </summary>
        private async Task InstallSfdAsync(string sfdInstallerPath, int remainingSfdInstallRetryAttempts, bool sfdDeliveryViaHubEnabled, bool unifiedAppSampleEnabled)
        {
            // Skipping here leaves the retry count untouched, so a busy MSI engine does not use up
            // attempts.
            if (msiInProgress.MsiAlreadyRunning())
            {
                logger.LogInformation("Another Msi Operation is in progress hence skipping this SFD install attempt.");
                return;
            }
            // One verbose log file per attempt, named from the local time down to the second and
            // placed in the default logs folder.
            var sfdInstallerLogNameFormat = $"SfdInstall_{DateTime.Now:ddMMyyyy_HHmmss}.log";
            var successfulLogPath = Path.Combine(CommonConstantsBase.DefaultLogsPath, sfdInstallerLogNameFormat);
            // /qn runs with no UI, /l*v writes a verbose log with all messages, and /i installs
            // the package; both paths are quoted so spaces in them survive.
            var successfulInstallArguments = $"/qn /l*v \"{successfulLogPath}\" /i \"{sfdInstallerPath}\"";

            if (unifiedAppSampleEnabled)
            {
                // Appended after the package path as a public property assignment that msiexec
                // applies to the install.
                successfulInstallArguments += $" {SfdNoCSPRegistration}";

                logger.LogInformation("Launching SFD installer without CSP registration to do installation with path {SfdInstallerPath}.", sfdInstallerPath);
            }
            else
            {
                logger.LogInformation("Launching SFD installer with CSP registration to do installation with path {SfdInstallerPath}.", sfdInstallerPath);
            }

            // msiexec is taken from the system directory rather than found through PATH. Standard
            // output and error are redirected so a failed run can log them, which requires
            // UseShellExecute to be false.
            var processStartInfo = new VELVEREN.Win32.Agent.Entity.Process.ProcessStartInformation(string.Empty, string.Empty, string.Empty, false,
                true, true, true, false, System.Diagnostics.ProcessWindowStyle.Hidden, null, string.Empty)
            {
                ProcessStartInfo = new System.Diagnostics.ProcessStartInfo
                {
                    FileName = Path.Combine(helper.GetSystemDirectoryPath(), "msiexec.exe"),
                    Arguments = successfulInstallArguments,
                    CreateNoWindow = true,
                    WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden,
                    UseShellExecute = false,
                    RedirectStandardError = true,
                    RedirectStandardOutput = true,
                },
                WaitforExitTimeOut = 180000
            };

            var processResult = await processWrapper.StartProcessAsync(processStartInfo).ConfigureAwait(false);

            // 3010 is the Windows code for success that needs a restart, so it counts as installed
            // just like 0.
            if (processResult != null && (processResult.ExitCode == 0 || processResult.ExitCode == 3010))
            {
                logger.LogInformation("SFD installer run completed successfully.");

                // Restores the full budget only when some attempts were used, avoiding a registry
                // write otherwise.
                if (remainingSfdInstallRetryAttempts < 5)
                {
                    logger.LogInformation("Updating sfd install retry count after successful sfd installer run.");
                    SetRemainingInstallAttempts(5);
                }

                // With hub delivery, the version now on the device is fetched and sent through
                // sfdDetailsHandler after each successful run.
                if (sfdDeliveryViaHubEnabled)
                {
                    var installedSfdVersion = await sfdUtility.GetInstalledSfdVersionAsync().ConfigureAwait(false);
                    await sfdDetailsHandler.SendSfdDetailsAsync(installedSfdVersion.ToString()).ConfigureAwait(false);
                }

                return;
            }

            // A null result or an exit code of int.MinValue goes to the else branch and is logged
            // as not having finished; both still cost one attempt below.
            if (processResult != null && processResult.ExitCode > int.MinValue)
            {
                logger.LogInformation("SFD installer run completed with Exit code {ExitCode}, stdout {stdout}, stderr {stderr}", processResult.ExitCode, processResult.StandardOutput, processResult.StandardError);
            }
            else
            {
                logger.LogInformation("SFD installer run did not complete in 120 sec timeout");
            }

            // The prefix decrement stores the reduced value, so 3 becomes 2. Once the stored value
            // reaches 0 and the bundled version is unchanged, the next tick's
            // CheckWhetherInstallRequiredAsync unsubscribes the timer.
            SetRemainingInstallAttempts(--remainingSfdInstallRetryAttempts);

            logger.LogInformation("Remaining SFD install attempt count is set as {retries}.", remainingSfdInstallRetryAttempts);
        }

        /// <summary>
        /// True only when the AgentHostType setting exists and parses to the integer 2; a missing,
        /// blank or non-numeric value yields false.
        /// </summary>
        private async Task<bool> IsWindowsServerAsync()
        {
            var agentHostTypeSetting = await agentSettingBusiness.GetSettingsAsync("AgentHostType").ConfigureAwait(false);

            return agentHostTypeSetting != null && !string.IsNullOrWhiteSpace(agentHostTypeSetting.Value)
                && int.TryParse(agentHostTypeSetting.Value, out var value) && value == 2;
        }

        /// <summary>
        /// Reads the ServerManagement feature flag, passing false as the default to the helper.
        /// </summary>
        private bool IsWindowsServerManagementFeatureEnabled()
        {
            var featureStatus = featureHelper.GetFeatureKeyValue("ServerManagement", false);
            logger.LogInformation("Windows Server Management FF status is {isEnabled}.", featureStatus);
            return featureStatus;
        }

        /// <summary>
        /// Checks and logs whether SFD install required
        /// </summary>
        /// <param name="sfdDeliveryViaHubEnabled">indicates whether sfd delivery via hub is enabled</param>
        /// <param name="remainingSfdInstallRetryAttempts">indicates remaining retry count</param>
        /// <param name="bundledSfdVersion">indicates bundled sfd version</param>
        /// <returns>returns whether sfd install required</returns>
        private async Task<bool> CheckWhetherInstallRequiredAsync(bool sfdDeliveryViaHubEnabled, int remainingSfdInstallRetryAttempts, string bundledSfdVersion)
        {
            var isInstallRequired = false;
            logger.LogInformation("Checking if SFD install required");
            // Stays empty when hub delivery is on but no deploy command exists, which the check
            // below treats as nothing installed.
            var installedSfdVersion = string.Empty;

            // check if remaining retry count is less than 1
            if (remainingSfdInstallRetryAttempts < 1)
            {
                logger.LogError("Exhausted SFD install attempts.");
                UnsubscribeRegularTimer();
                return isInstallRequired;
            }

            // With hub delivery the version comes from sfdUtility only if a deploy command is
            // present; without hub delivery it is read from the registry.
            if (sfdDeliveryViaHubEnabled)
            {
                if (deployCommandExecutor.CheckIfDeployCmdExists())
                {
                    var installedSfdVersionFromHub = await sfdUtility.GetInstalledSfdVersionAsync().ConfigureAwait(false);
                    installedSfdVersion = installedSfdVersionFromHub.ToString();
                }
            }
            else
            {
                installedSfdVersion = sfdUtility.GetSfdVersionFromRegistry();
            }

            if (!string.IsNullOrWhiteSpace(installedSfdVersion) && !installedSfdVersion.Equals("0.0.0.0"))
            {
                if (installedSfdVersion.IsVersionGreaterOrEqual(bundledSfdVersion))
                {
                    logger.LogInformation("Found SFD version {installedSfdVersion} on the device >= bundled sfd version {bundledSfdVersion}.", installedSfdVersion, bundledSfdVersion);
                    // unsubscribe the timer
                    UnsubscribeRegularTimer();
                    return false;
                }

                logger.LogInformation("Found SFD version {installedSfdVersion} installed on the device < bundled sfd veraion {bundledSfdVersion}, attempting to install new sfd.", installedSfdVersion, bundledSfdVersion);
            }
            else
            {
                logger.LogInformation("SFD component not installed, attempting to install {bundledSfdVersion}", bundledSfdVersion);
            }

            // Every path that reaches here wants an install, so true is assigned and returned in
            // one step.
            return isInstallRequired = true;
        }

        /// <summary>
        /// Both key handles are disposed by the using blocks right after the write.
        /// </summary>
        private void SetLastInstallAttemptedSfdVersion(string sfdVersion)
        {
            logger.LogDebug("Setting last install attempted Sfd Version.");

            using (var hklmBaseKey = registryManager.OpenBaseKey())
            {
                using (var lanvarenInstallerKey = registryManager.CreateSubKey(hklmBaseKey, @"SOFTWARE\LANVAREN\Installer", true))
                {
                    registryManager.SetValue<string>(lanvarenInstallerKey, LastInstallAttemptedSfdVersion, sfdVersion);
                    logger.LogInformation("Setting last install attempted SFD version as {sfdVersion}.", sfdVersion);
                }
            }
        }

        /// <summary>
        /// Returns the empty string passed as the default when no version has been recorded yet;
        /// InstallAsync compares the result against the bundled version.
        /// </summary>
        private string GetLastInstallAttemptedSfdVersion()
        {
            logger.LogInformation("Getting last install attempted SFD version.");

            using (var hklmBaseKey = registryManager.OpenBaseKey())
            {
                using (var lanvarenInstallerKey = registryManager.CreateSubKey(hklmBaseKey, @"SOFTWARE\LANVAREN\Installer", true))
                {
                    var lastInstallAttemptedSfdVersionFromRegistry = registryManager.GetValue<string>(lanvarenInstallerKey, LastInstallAttemptedSfdVersion, string.Empty);

                    logger.LogInformation("Last Install Attempted Sfd Version is retrieved as {lastInstallAttemptedSfdVersion}.", lastInstallAttemptedSfdVersionFromRegistry);
                    return lastInstallAttemptedSfdVersionFromRegistry;
                }
            }
        }

        /// <summary>
        /// Only presence matters: any non-null value counts as an uninstall in progress, whatever
        /// its content.
        /// </summary>
        private bool IsSfdUninstallRunning()
        {
            var value = registryManager.GetValueFromRegistry(SfdRegistryPath, SfdUninstallFlag);
            var sfdUninstallRunning = value != null;
            logger.LogInformation("Check if SFD uninstall running: {sfdUninstallRunning}", sfdUninstallRunning);
            return sfdUninstallRunning;
        }

        /// <summary>
        /// Called whenever further attempts cannot help: not a server without hub delivery, no
        /// installer, an exhausted budget or an installed version that is already current.
        /// </summary>
        private void UnsubscribeRegularTimer()
        {
            logger.LogInformation("Unsubscribe regular SFD installation timer.");
            timerTask.UnsubscribeAllEvents(EventKey);
        }

        /// <summary>
        /// 5 is the fallback when the value is absent, matching the budget used by resets and
        /// successful runs.
        /// </summary>
        private int GetRemainingInstallAttempts()
        {
            var remainingInstallAttempts = 5;
            logger.LogInformation("Setting remaining SFD install with reboot attempts.");

            using (var hklmBaseKey = registryManager.OpenBaseKey())
            {
                using (var lanvarenInstallerKey = registryManager.CreateSubKey(hklmBaseKey, @"SOFTWARE\LANVAREN\Installer"))
                {
                    var remainingInstallAttemptsFromRegistry = registryManager.GetValue<int>(lanvarenInstallerKey, RemainingInstallAttemptsSetting, remainingInstallAttempts);
                    logger.LogInformation("Current remaining number of attempts to install SFD is set as {remainingInstallAttempts}.", remainingInstallAttemptsFromRegistry);
                    return remainingInstallAttemptsFromRegistry;
                }
            }
        }

        /// <summary>
        /// Persists the count that GetRemainingInstallAttempts reads on the next tick; callers pass
        /// 5 after a success or the decremented value after a failure.
        /// </summary>
        private void SetRemainingInstallAttempts(int remainingInstallAttempts)
        {
            logger.LogDebug("Setting remaining SFD install with reboot attempts.");

            using (var hklmBaseKey = registryManager.OpenBaseKey())
            {
                using (var lanvarenInstallerKey = registryManager.CreateSubKey(hklmBaseKey, @"SOFTWARE\LANVAREN\Installer"))
                {
                    registryManager.SetValue<int>(lanvarenInstallerKey, RemainingInstallAttemptsSetting, remainingInstallAttempts);
                    logger.LogInformation("Setting remaining number of attempts to install SFD as {remainingInstallAttempts}.", remainingInstallAttempts);
                }
            }
        }
    }
}
