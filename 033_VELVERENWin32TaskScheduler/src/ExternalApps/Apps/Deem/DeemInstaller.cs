/*
 * Keeps the Deem component installed by running its installer from a recurring timer. Each tick
 * checks a feature flag, the installer path, an attempt budget and the installed versions, and it
 * stops the timer when any of these rules out further work. When nothing is scheduled, the
 * installer is run once in reboot-check mode. If no reboot is needed, it installs at once.
 * Otherwise it installs directly or notifies the user with a deadline, and the user's answer
 * arrives through HandleNotificationResponseAsync and sets the install or reminder time. Two
 * schedule fields, in-memory reboot state and registry-stored counters and deadline carry state
 * between ticks and responses.
 */
using System;
using EvviNo.Hub.Shared;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.ApplicationDetails;
using VELVEREN.Win32.Agent.Entity.Process;
using VELVEREN.Win32.Agent.Entity.TimerThread;
using VELVEREN.Win32.ProjectResources;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.ApplicationDetailsProvider;
using VELVEREN.Win32.Utilities.AppDeferralManagement;
using VELVEREN.Win32.Utilities.Extensions;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.MSI;
using VELVEREN.Win32.Utilities.Notification;
using VELVEREN.Win32.Utilities.RegistryManager;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Core.Business;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Common;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace VELVEREN.Win32.TaskScheduler.ExternalApps.Apps.Deem
{
    /// <summary>
    /// Schedules, the reboot-check result and the without-reboot counter are held in fields, so a
    /// new instance starts them afresh. The with-reboot attempt count and the install deadline are
    /// kept in the registry instead.
    /// </summary>
    public class DeemInstaller : BaseExternalAppInstaller
    {
        /// <summary>
        /// Value name under DeemInstallerSubKeyRegistryPath that ReadRebootFlag reads after the
        /// reboot-check run. A missing value counts as no reboot needed.
        /// </summary>
        public const string DeemNeedRebootFlagKey = "NeedReboot";
        /// <summary>
        /// Serves both as the timer interval returned by GetRecurrenceIntervalAsync and as the
        /// starting count of installs without reboot, so up to five such launches happen before the
        /// timer is dropped.
        /// </summary>
        private const int RetryInterval = 5;
        /// <summary>
        /// Also the threshold in CheckToInstallOrAlertAsync: a stored count below 1 means the
        /// single with-reboot attempt has been spent.
        /// </summary>
        private const int DefaultInstallWithRebootAttempts = 1; // Default for remaining attempts to install with reboot
        private const string NotificationAppName = "DEEM";
        private const string InstallDeadlineTimeSetting = "InstallDeadlineTime";
        private const string RemainingInstallWithRebootAttemptsSetting =
            "RemainingInstallWithRebootAttemptsSetting";
        /// <summary>
        /// Equals int.MaxValue and is passed to the notification manager as the remaining deferral
        /// count on every alert.
        /// </summary>
        private const uint DefaultRemainingDeferralsCount = 0x7fffffff;
        /// <summary>
        /// Used only when no deadline is stored yet; GetScheduledDeadline then writes the current
        /// time plus this many days.
        /// </summary>
        private const uint DefaultDeadlineInDays = 5; // Deem can be installed if no interaction for 5 days

        // Deem Installer registry path to check if it is already installed
        public const string DeemInstallerSubKeyRegistryPath = @"SOFTWARE\EvviNo\Endpoint Telemetry\Installer";

        // Registry path to check the version of deem installed by hub
        public const string DeemInstallerHubVersionRegistryPath = @"SOFTWARE\EvviNo\Endpoint Telemetry\Installer\Integration";

        /// <summary>
        /// ReadInstallerVerionForHub reads this value. When it is empty, the version check installs
        /// again even if the product version is already current.
        /// </summary>
        public const string DeemInstallerHubVersionKey = "Hub";

        private readonly IApplicationDetailsProvider applicationDetailsProvider;

        private readonly ITimerTask timerTask;

        private readonly IDeemPathProvider deemPathProvider;

        private readonly IProcessWrapper processWrapper;

        private readonly IMsiInProgress msiInProgress;

        private readonly IRegistryManager registryManager;

        private readonly IManageAppDeferralNotifications appDeferralNotificationManager;

        private readonly IFeatureHelper featureHelper;

        private readonly IAgentSettingBusiness agentSettingBusiness;

        private readonly ILogger<DeemInstaller> logger;

        /// <summary>
        /// Set only after a reboot-check launch has happened. While it is false,
        /// CheckToInstallOrAlertAsync retries the check on each tick that has no schedule.
        /// </summary>
        private bool hasRebootCheckFinished;

        /// <summary>
        /// Result of ReadRebootFlag, held in memory. It decides which attempt counter
        /// InstallDeemAsync spends and whether REBOOT=ReallySuppress is passed.
        /// </summary>
        private bool isRebootRequired;

        // Remaining attempts to install without reboot
        private int remainingInstallWithoutRebootAttempts = RetryInterval;

        /// <summary>
        /// DateTime.MaxValue means no install is scheduled. InstallAsync launches on the first tick
        /// whose UTC time reaches this value, and a completed installer run resets it.
        /// </summary>
        private DateTime installScheduleUTC = DateTime.MaxValue;

        /// <summary>
        /// DateTime.MaxValue means no reminder is pending. A Defer response or an alert that did
        /// not display sets it, and InstallAsync re-alerts once that time has passed.
        /// </summary>
        private DateTime notificationScheduleUTC = DateTime.MaxValue;

        public DeemInstaller(
            IApplicationDetailsProvider applicationDetailsProvider,
            ITimerTask timerTask,
            IDeemPathProvider deemPathProvider,
            IProcessWrapper processWrapper,
            IMsiInProgress msiInProgress,
            IRegistryManager registryManager,
            IManageAppDeferralNotifications appDeferralNotificationManager,
            IFeatureHelper featureHelper,
            IAgentSettingBusiness agentSettingBusiness,
            ILogger<DeemInstaller> logger)
        {
            // Every dependency goes through Enforce.NotNull before any field is assigned.
            Enforce.NotNull(applicationDetailsProvider, nameof(applicationDetailsProvider));
            Enforce.NotNull(timerTask, nameof(timerTask));
            Enforce.NotNull(deemPathProvider, nameof(deemPathProvider));
            Enforce.NotNull(processWrapper, nameof(processWrapper));
            Enforce.NotNull(msiInProgress, nameof(msiInProgress));
            Enforce.NotNull(registryManager, nameof(registryManager));
            Enforce.NotNull(appDeferralNotificationManager, nameof(appDeferralNotificationManager));
            Enforce.NotNull(featureHelper, nameof(featureHelper));
            Enforce.NotNull(agentSettingBusiness, nameof(agentSettingBusiness));
            Enforce.NotNull(logger, nameof(logger));

            this.applicationDetailsProvider = applicationDetailsProvider;
            this.timerTask = timerTask;
            this.deemPathProvider = deemPathProvider;
            this.processWrapper = processWrapper;
            this.msiInProgress = msiInProgress;
            this.registryManager = registryManager;
            this.appDeferralNotificationManager = appDeferralNotificationManager;
            this.featureHelper = featureHelper;
            this.agentSettingBusiness = agentSettingBusiness;
            this.logger = logger;
        }

        /// <inheritdoc/>
        public override EventKey EventKey => EventKey.UpdateDeemInstallation;

        /// <inheritdoc/>
        public override Task<(Recurrence recurrence, int interval)> GetRecurrenceIntervalAsync()
        {
            // Hourly recurrence with an interval of RetryInterval (5).
            return Task.FromResult((Recurrence.Hourly, RetryInterval));
        }

        /// <inheritdoc/>
        public override async Task InstallAsync()
        {
            try
            {
                // The flag is read on every tick, so turning it off stops work from the next tick
                // without unsubscribing the timer.
                if (!this.IsDeemInstallFeatureEnabled()) // Skip using FF controller since we can only cache a key per service release
                {
                    return;
                }

                var deemInstallerPath = this.deemPathProvider.GetDeemInstallerPath();
                // A blank path unsubscribes the timer, so no further ticks run for this key.
                if (string.IsNullOrWhiteSpace(deemInstallerPath))
                {
                    this.logger.LogError("Failed to get Deem Installer path.");
                    this.UnsubscribeRegularTimer();
                    return;
                }

                // Returns false after unsubscribing when the attempt budget is spent or the
                // installed versions already cover the new installer.
                if (!await this.CheckWhetherInstallRequiredAsync().ConfigureAwait(false))
                {
                    return;
                }

                // All schedule comparisons use UTC, matching the UTC times stored from responses
                // and alerts.
                var currentTime = DateTime.UtcNow;
                this.logger.LogInformation("Current time is {currentTime}, install schedule time is {installScheduleUTC} and notification schedule time is {notificationScheduleUTC}.", currentTime, this.installScheduleUTC, this.notificationScheduleUTC);
                // A reached install time wins over a pending reminder. The fresh decision path
                // runs only when neither schedule is set, and a schedule still in the future makes
                // the tick do nothing.
                if (currentTime >= this.installScheduleUTC) // Install Deem
                {
                    await this.InstallDeemAsync(deemInstallerPath).ConfigureAwait(false);
                }
                else if (currentTime >= this.notificationScheduleUTC)
                {
                    // Cleared before alerting. If this alert does not display and no install time
                    // is pending, the next tick goes back through CheckToInstallOrAlertAsync.
                    this.notificationScheduleUTC = DateTime.MaxValue;
                    await this.AlertDeemInstallNotificationAsync(false).ConfigureAwait(false); // User do not have chance to alert
                }
                else if (this.installScheduleUTC == DateTime.MaxValue && this.notificationScheduleUTC == DateTime.MaxValue)
                {
                    await this.CheckToInstallOrAlertAsync(currentTime, deemInstallerPath).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                // An exception ends only this tick. The timer subscription is left as it is, so
                // the next occurrence runs the checks again.
                this.logger.LogError(ex, "Failed to validate Deem install");
            }
        }

        /// <summary>
        /// On receipt of response via AppDeferralNotificationResponseType from AgentUI, takes appropriate action of notify tray app and call install DEEM.
        /// </summary>
        /// <param name="notificationResponse">Response from the user notification.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        public override async Task HandleNotificationResponseAsync(AppDeferralNotificationResponse notificationResponse)
        {
            try
            {
                // Serializes response handling on the base class Semaphore; Release in finally
                // runs on every path, including the early return.
                await Semaphore.WaitAsync().ConfigureAwait(false);
                // Responses carry the operation id sent with the alert, so a response to an
                // earlier alert is ignored and cannot overwrite the current schedules.
                if (this.OperationId != notificationResponse.OperationId)
                {
                    this.logger.LogError("Expected operation id is {OperationId} but input operation id is {OperationId}. Skip this notification.", this.OperationId, notificationResponse.OperationId);
                    return;
                }

                var responseType = notificationResponse.Response;
                // The time comes from the response itself, so the user's chosen install or
                // reminder time is what gets stored.
                var currentScheduleUTC = notificationResponse.InstallScheduleUtc;
                var currentTime = DateTime.UtcNow;
                this.logger.LogInformation("Handling message response with response type {responseType} and install schedule {installScheduleUTC}.", responseType, currentScheduleUTC);
                // True when the chosen time is now or earlier, as for an Install response whose
                // schedule equals the moment of answering.
                var isInstallScheduleMissed = DateTime.Compare(currentTime, currentScheduleUTC) >= 0;
                if (responseType == AppDeferralNotificationResponseType.Install)
                {
                    // Stored even when installing at once. InstallDeemAsync resets it only after a
                    // completed run, so a skipped or timed-out run is retried by the next tick
                    // because the time has already been reached.
                    this.installScheduleUTC = currentScheduleUTC;
                    if (isInstallScheduleMissed)
                    {
                        this.logger.LogInformation("User selects to install and reboot immediately. Installing DEEM...");
                        var deemInstallerPath = this.deemPathProvider.GetDeemInstallerPath();
                        await this.InstallDeemAsync(deemInstallerPath).ConfigureAwait(false);
                    }
                    else
                    {
                        this.logger.LogInformation("User selects to install at {currentScheduleUTC}", currentScheduleUTC);
                    }
                }
                else if (responseType == AppDeferralNotificationResponseType.Defer && !isInstallScheduleMissed)
                {
                    this.logger.LogInformation("User selects to defer the notification at {currentScheduleUTC}", currentScheduleUTC);
                    // The tick that reaches this time alerts again with isFirstCheck false.
                    this.notificationScheduleUTC = currentScheduleUTC;
                }
                else
                {
                    // A Defer whose time has already passed lands here too, and no schedule is
                    // changed.
                    this.logger.LogError("User's selection is not exptected. Response type {responseType},  scheduled time {installScheduleUTC}", responseType, currentScheduleUTC);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to handle Deem install response.");
            }
            finally
            {
                Semaphore.Release();
            }
        }

        /// <summary>
        /// Decides what to do when nothing is scheduled: it finishes the reboot check, then
        /// installs, stops or alerts.
        /// </summary>
        private async Task CheckToInstallOrAlertAsync(DateTime currentTime, string deemInstallerPath)
        {
            // The check repeats until one launch succeeds; after that, later ticks reuse the
            // stored flag.
            if (!this.hasRebootCheckFinished)
            {
                // False only when another MSI operation is running. The flag is then not read, and
                // the next unscheduled tick tries again.
                if (!await this.CheckWhetherRebootRequiredAsync(deemInstallerPath).ConfigureAwait(false))
                {
                    return;
                }

                this.isRebootRequired = this.ReadRebootFlag();
                this.hasRebootCheckFinished = true;
            }

            // Decision order: with no reboot needed, install at once. If a reboot is needed but
            // the stored count is below 1, stop the timer. If the rebootnonotify setting is true,
            // install without asking. Otherwise ask the user.
            if (!this.isRebootRequired)
            {
                // Install now
                this.installScheduleUTC = currentTime;
                await this.InstallDeemAsync(deemInstallerPath).ConfigureAwait(false);
            }
            else if (this.GetRemainingInstallWithRebootAttempts() < DefaultInstallWithRebootAttempts)
            {
                this.logger.LogError("Exhausted attempts for Deem install required reboot.");
                this.UnsubscribeRegularTimer();
            }
            else if (await this.IsRebootNotifyDisabledAsync().ConfigureAwait(false))
            {
                this.installScheduleUTC = currentTime;
                await this.InstallDeemAsync(deemInstallerPath).ConfigureAwait(false);
            }
            else
            {
                // Stays set unless the alert succeeds, so the next tick re-alerts with
                // isFirstCheck false.
                this.notificationScheduleUTC = currentTime;
                await this.AlertDeemInstallNotificationAsync(true).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Returns true if the DEEM install FF is enabled or if the FF value is not available, otherwise false.
        /// </summary>
        private bool IsDeemInstallFeatureEnabled()
        {
            bool featureState = this.featureHelper.GetFeatureKeyValue("DeemInstallFeatureFlag", true);

            this.logger.LogInformation("Deem Install FF status is {isEnabled}.", featureState);

            return featureState;
        }

        /// <summary>
        /// Gate before any scheduling: a spent budget for the current reboot mode unsubscribes the
        /// timer; otherwise the version check decides.
        /// </summary>
        private async Task<bool> CheckWhetherInstallRequiredAsync()
        {
            this.logger.LogDebug("Validating Deem install");
            // The in-memory counter starts at 5 and loses one per launched install. Five launches
            // take it to 0, and the sixth tick unsubscribes here.
            if (!this.isRebootRequired)
            {
                if (this.remainingInstallWithoutRebootAttempts < 1)
                {
                    this.logger.LogError("Exhausted attempts for Deem install without reboot.");
                    this.UnsubscribeRegularTimer();
                    return false;
                }
            }
            else if (this.GetRemainingInstallWithRebootAttempts() < 1)
            {
                this.logger.LogError("Exhausted attempts for Deem install with reboot.");
                this.UnsubscribeRegularTimer();
                return false;
            }

            return await this.CheckWhetherInstallRequiredByVersionAsync();
        }

        private async Task<bool> CheckWhetherInstallRequiredByVersionAsync()
        {
            // A null list is treated like a missing product, so installation proceeds.
            var allApplicationList = await this.applicationDetailsProvider.GetApplicationListDetailsAsync(string.Empty, true, true).ConfigureAwait(false);

            // Matches the display name ignoring case and only for MSI-installed entries; other
            // entries with that name are ignored.
            var deemInstalledApplication = allApplicationList?.FirstOrDefault(x =>
                "Renvivan EvviNo Experience Management".Equals(x.Name, StringComparison.OrdinalIgnoreCase) && x.InstalledUsingMsi);

            var newDeemInstallerVersion = this.deemPathProvider.GetDeemInstallerVersion();

            if (deemInstalledApplication != null)
            {
                this.logger.LogDebug("Deem installed Version {Version} Found on the device. Hub new installer version {installerVersion}", deemInstalledApplication.Version, newDeemInstallerVersion);

                // When the installed version has already reached the new one, the timer is dropped
                // only if the Hub value also holds a version at least as new. For example, with
                // installed 2.0 and installer 2.0, an empty Hub value installs and a Hub value of
                // 2.0 unsubscribes.
                if (deemInstalledApplication.Version.IsVersionGreaterOrEqual(newDeemInstallerVersion))
                {
                    var hubInstalledDeemVersion = this.ReadInstallerVerionForHub();

                    if (!hubInstalledDeemVersion.IsNullOrEmpty() && hubInstalledDeemVersion.IsVersionGreaterOrEqual(newDeemInstallerVersion))
                    {
                        this.logger.LogInformation("Deem installed Version for Hub {hubVersion}, abort the installation with version {newVersion}", hubInstalledDeemVersion, newDeemInstallerVersion);
                        this.UnsubscribeRegularTimer();
                        return false;
                    }
                    else
                    {
                        this.logger.LogInformation("Deem installed Version for Hub {hubVersion}, do installation with new version {newVersion}", hubInstalledDeemVersion, newDeemInstallerVersion);
                    }
                }
            }
            else
            {
                this.logger.LogInformation("Deem component not installed, attempting to install {Version}", newDeemInstallerVersion);
            }

            // Reached for a missing product, an older installed version, or a missing or older Hub
            // value.
            return true;
        }

        private async Task<bool> CheckWhetherRebootRequiredAsync(string deemInstallerPath)
        {
            // Returning false here leaves hasRebootCheckFinished unset, so the check is retried.
            if (this.msiInProgress.MsiAlreadyRunning())
            {
                this.logger.LogInformation("Another Msi Operation is in progress hence skipping this reboot check attempt.");
                return false;
            }

            // The name uses a local time stamp with second resolution, so each run writes its own
            // log under the default logs folder.
            var logFileName = $"DeemRebootCheck_{DateTime.Now:ddMMyyyy_HHmmss}.log";
            var logFilePath = Path.Combine(CommonConstantsBase.DefaultLogsPath, logFileName);
            this.logger.LogInformation("Launching Deem " + deemInstallerPath + " to check whether reboot is required.");

            // Runs the installer silently with REBOOT_CHECK=1 and REBOOT=ReallySuppress, waiting
            // up to one minute. The exit code is only logged; the answer is read afterwards from
            // the NeedReboot registry value.
            var result = await this.processWrapper.StartProcessAsync(new ProcessStartInformation
            {
                ProcessStartInfo = new ProcessStartInfo
                {
                    FileName = deemInstallerPath,
                    Arguments = $"/silent /v REBOOT_CHECK=1 REBOOT=ReallySuppress /l \"{logFilePath}\"",
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    UseShellExecute = false,
                    RedirectStandardError = true,
                    RedirectStandardOutput = true,
                },

                WaitforExitTimeOut = (int)TimeSpan.FromMinutes(1).TotalMilliseconds,
            }).ConfigureAwait(false);

            this.logger.LogInformation("Launched Deem to check whether reboot required with exit code {ExitCode}, output {StandardOutput}, error {StandardError}.", result?.ExitCode, result?.StandardOutput, result?.StandardError);
            // Returns true whatever the exit code, and also for a null result.
            return true;
        }

        /// <summary>
        /// Gets the deem reboot flag stored in the registry.
        /// </summary>
        /// <returns>The boolean indicating if reboot is required for installing Deem</returns>
        private bool ReadRebootFlag()
        {
            // Defaults to false, so a missing key, a missing value or a registry error all mean no
            // reboot, and the install then passes REBOOT=ReallySuppress.
            var output = false;
            try
            {
                // Open HKLM registry
                using (var reg = this.registryManager.OpenBaseKey())
                using (var deemInstallerSubKey = this.registryManager.OpenSubKey(reg, DeemInstallerSubKeyRegistryPath))
                {
                    if (deemInstallerSubKey != null)
                    {
                        output = this.registryManager.GetValue(deemInstallerSubKey, DeemNeedRebootFlagKey, false);
                    }
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, $"Unable to get Deem reboot flag.");
            }

            this.logger.LogInformation("The read reboot flag value is: {rebootRequired}", output);
            return output;
        }

        /// <summary>
        /// Gets thedeem Installed Version for hub stored in the registry.
        /// </summary>
        /// <returns>The deem Installed Version.</returns>
        private string ReadInstallerVerionForHub()
        {
            // Empty on a missing key, a missing value or an error, which the version check treats
            // as no Hub install recorded.
            var output = string.Empty;
            try
            {
                using (var reg = this.registryManager.OpenBaseKey())
                {
                    using (var deemInstallerSubKey = this.registryManager.OpenSubKey(reg, DeemInstallerHubVersionRegistryPath))
                    {
                        if (deemInstallerSubKey != null)
                        {
                            output = this.registryManager.GetValue<string>(deemInstallerSubKey, DeemInstallerHubVersionKey, string.Empty);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.logger.LogWarning(ex, $"Unable to get installed Deem version for hub.");
            }

            this.logger.LogInformation("The installed Deem version for hub value is: {versionForHub}", output);
            return output;
        }

        /// <summary>
        /// Runs the installer with INTEGRATION=Hub and spends one attempt from the budget that
        /// matches isRebootRequired.
        /// </summary>
        private async Task InstallDeemAsync(string deemInstallerPath)
        {
            // A skipped attempt spends no counter and leaves installScheduleUTC unchanged, so a
            // schedule that has already been reached retries on the next tick.
            if (this.msiInProgress.MsiAlreadyRunning())
            {
                this.logger.LogInformation("Another Msi Operation is in progress hence skipping this install attempt.");
                return;
            }

            var logFileName = $"DeemInstall_{DateTime.Now:ddMMyyyy_HHmmss}.log";
            var logFilePath = Path.Combine(CommonConstantsBase.DefaultLogsPath, logFileName);

            // When a reboot is needed, no REBOOT property is added. Otherwise the standard MSI
            // value ReallySuppress is passed.
            var isRebootRequiredStr = this.isRebootRequired ? string.Empty : "REBOOT=ReallySuppress";
            this.logger.LogInformation("Launching Deem installer to do installation with flag {isRebootRequiredStr} and path {deemInstallerPath}.", isRebootRequiredStr, deemInstallerPath);
            ProcessResult result;
            if (this.isRebootRequired)
            {
                // The count is spent before launching, so a timeout still uses the attempt. With
                // the default of 1, the stored value becomes 0.
                var remainingInstallWithRebootAttempts = this.GetRemainingInstallWithRebootAttempts();
                remainingInstallWithRebootAttempts--;
                this.SetRemainingInstallWithRebootAttempts(remainingInstallWithRebootAttempts);
                this.logger.LogDebug("Remaining install with reboot attempt count is set as {remainingInstallWithRebootAttempts}.", remainingInstallWithRebootAttempts);
            }
            else
            {
                // In memory only; a new instance starts again at RetryInterval.
                this.remainingInstallWithoutRebootAttempts--;
                this.logger.LogDebug("Remaining install without reboot attempt count is set as {remainingInstallWithoutRebootAttempts}.", this.remainingInstallWithoutRebootAttempts);
            }

            // Same launch settings as the reboot check: hidden window, redirected output and a
            // one-minute wait.
            result = await this.processWrapper.StartProcessAsync(new ProcessStartInformation
            {
                ProcessStartInfo = new ProcessStartInfo
                {
                    FileName = deemInstallerPath,

                    // /v INTEGRATION is an msi property used to mark the deem installation by Hub as we need the details only for hub
                    Arguments = $"/silent /l \"{logFilePath}\" /v INTEGRATION=Hub " + isRebootRequiredStr,
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    UseShellExecute = false,
                    RedirectStandardError = true,
                    RedirectStandardOutput = true,
                },

                WaitforExitTimeOut = (int)TimeSpan.FromMinutes(1).TotalMilliseconds,
            }).ConfigureAwait(false);

            // No result, or an ExitCode of int.MinValue, is treated as not finished within the
            // wait. Any other exit code, success or not, counts as a completed run.
            if (result != null && result.ExitCode > int.MinValue)
            {
                this.logger.LogInformation(
                    "Deem installer run completed with Exit code {ExitCode}, stdout {stdout}, stderr {stderr}",
                    result.ExitCode, result.StandardOutput, result.StandardError);
                // Clearing the schedule stops the next tick from relaunching; that tick goes
                // through the version check again instead.
                this.installScheduleUTC = DateTime.MaxValue;
            }
            else
            {
                // installScheduleUTC stays in the past, so the next tick launches again while
                // attempts remain.
                this.logger.LogInformation("Deem installer run did not complete in 60 sec timeout");
            }
        }

        /// <summary>
        /// Returns the install deadline that is sent with every alert.
        /// </summary>
        private DateTime GetScheduledDeadline()
        {
            this.logger.LogInformation("Getting the scheduled install deadline time.");
            // The key is opened writable, and CreateSubKey is the fallback when OpenSubKey returns
            // null.
            var installerRegistryPath = "SOFTWARE\\LANVAREN\\Installer";
            DateTime installDeadline;
            using (var reg = this.registryManager.OpenBaseKey())
            using (var installerRegistry = this.registryManager.OpenSubKey(reg, installerRegistryPath, true)
                                    ?? this.registryManager.CreateSubKey(reg, installerRegistryPath))
            {
                var installTimeStr = this.registryManager.GetValue<string>(installerRegistry, InstallDeadlineTimeSetting, null);
                // The first call stores the current UTC time plus DefaultDeadlineInDays, written
                // with a literal Z. Later calls reuse the stored value, so repeated alerts keep
                // the same deadline.
                if (installTimeStr.IsNullOrEmpty())
                {
                    installDeadline = DateTime.UtcNow.AddDays(DefaultDeadlineInDays);
                    this.registryManager.SetValue<string>(installerRegistry, InstallDeadlineTimeSetting, installDeadline.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture));
                }
                else
                {
                    // Because of the trailing Z, TryParse yields local time, and ToUniversalTime
                    // converts it back to the stored UTC moment.
                    if (DateTime.TryParse(installTimeStr, CultureInfo.InvariantCulture, DateTimeStyles.None, out installDeadline))
                    {
                        installDeadline = installDeadline.ToUniversalTime();
                    }
                    else
                    {
                        // On failure the out value is DateTime.MinValue, and that value is passed
                        // to the alert as the deadline.
                        this.logger.LogWarning("Failed to parse InstallDeadlineTime '{InstallDeadlineStr}' from registry. Returning DateTime.MinValue as default.", installTimeStr);
                    }
                }
            }

            this.logger.LogInformation("Current scheduled deadline time is {InstallDeadline}.", installDeadline.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture));
            return installDeadline;
        }

        private int GetRemainingInstallWithRebootAttempts()
        {
            this.logger.LogDebug("Getting remaining install with reboot attempts.");
            var installerRegistryPath = "SOFTWARE\\LANVAREN\\Installer";
            int remainingAttempts;
            using (var reg = this.registryManager.OpenBaseKey())
            using (var installerRegistry = this.registryManager.OpenSubKey(reg, installerRegistryPath, true)
                                    ?? this.registryManager.CreateSubKey(reg, installerRegistryPath))
            {
                // A missing value reads as DefaultInstallWithRebootAttempts, so a device that has
                // never spent its with-reboot attempt gets exactly one.
                remainingAttempts = this.registryManager.GetValue<int>(installerRegistry, RemainingInstallWithRebootAttemptsSetting, DefaultInstallWithRebootAttempts);
            }

            this.logger.LogInformation("Current remaining number of attempts to install with reboot is {remainingInstallWithRebootAttempts}.", remainingAttempts);
            return remainingAttempts;
        }

        private void SetRemainingInstallWithRebootAttempts(int remainingInstallWithRebootAttempts)
        {
            this.logger.LogDebug("Setting remaining install with reboot attempts.");
            var installerRegistryPath = "SOFTWARE\\LANVAREN\\Installer";
            using (var reg = this.registryManager.OpenBaseKey())
            using (var installerRegistry = this.registryManager.OpenSubKey(reg, installerRegistryPath, true)
                                    ?? this.registryManager.CreateSubKey(reg, installerRegistryPath))
            {
                // Persisted so a spent attempt still counts in a new instance, unlike the
                // without-reboot counter.
                this.registryManager.SetValue<int>(installerRegistry, RemainingInstallWithRebootAttemptsSetting, remainingInstallWithRebootAttempts);
            }

            this.logger.LogInformation("Current remaining number of attempts to install with reboot is set as {remainingInstallWithRebootAttempts}.", remainingInstallWithRebootAttempts);
        }

        /// <summary>
        /// isFirstCheck is true when called from CheckToInstallOrAlertAsync and false when a
        /// reminder time is reached. Only the first-check path may fall back to
        /// CheckAndDoDoubleRebootAsync.
        /// </summary>
        private async Task AlertDeemInstallNotificationAsync(bool isFirstCheck)
        {
            var isFirstCheckStr = isFirstCheck ? "for the first time" : "again";
            this.logger.LogInformation("Notifying user about Deem installation {isFirstCheckStr}.", isFirstCheckStr);

            // Header and content text are looked up by key through GlobalizationResource on each
            // alert.
            var localResource = new GlobalizationResource();
            var deemInstallationMessage = (localResource.GetString("DeemInstallationDefaultMessageHeader"), localResource.GetString("DeemInstallationDefaultMessageContent"));

            // The OperationId sent here is the one HandleNotificationResponseAsync compares
            // against incoming responses.
            var displayResult = await this.appDeferralNotificationManager.AlertAppDeferralNotificationAsync(NotificationAppName, this.OperationId, DefaultRemainingDeferralsCount, this.GetScheduledDeadline().ToUniversalTime(), deemInstallationMessage).ConfigureAwait(false);

            this.logger.LogDebug("Current result to display toast notification is {result}.", displayResult);
            // Only a successful display clears the reminder; the user's response then sets the
            // next schedule.
            if (displayResult == ResultErrorCode.Success)
            {
                this.notificationScheduleUTC = DateTime.MaxValue;
                this.logger.LogDebug("Correct to display notification. Reset the notification schedule time.");
            }
            else if (displayResult == ResultErrorCode.NotifyTrayAppSessionIdNullError && isFirstCheck) // Toast message disabled and service just starts up
            {
                // With no tray session to show the toast, the first alert can still install if the
                // restart flag below is set.
                this.logger.LogInformation("Service just starts up and toast message is disabled. Will do double reboot check.");
                await this.CheckAndDoDoubleRebootAsync().ConfigureAwait(false);
            }
            else if (displayResult == ResultErrorCode.UnableToUpdateTrayAppError)
            {
                // The reminder time set by the caller stays in place, so the next tick alerts
                // again.
                this.logger.LogDebug("Failed to display notification. Will re-try later.");
            }
        }

        private async Task CheckAndDoDoubleRebootAsync()
        {
            var installerRegistryPath = "SOFTWARE\\LANVAREN\\Installer";
            using (var reg = this.registryManager.OpenBaseKey())
            using (var installerRegistry = this.registryManager.OpenSubKey(reg, installerRegistryPath, true))
            {
                // Unlike the other registry helpers, this one does not create the key; if the key
                // is missing, this step simply ends.
                if (installerRegistry == null)
                {
                    this.logger.LogError("The registry path for installation does not exist.");
                    return;
                }

                // Read as a string; only a case-insensitive "True" leads to installation.
                var isServiceStartingAfterOsRestarted = this.registryManager.GetValue<string>(installerRegistry, "IsServiceStartingAfterOsRestarted", null);
                if (string.Equals(isServiceStartingAfterOsRestarted, "True", StringComparison.OrdinalIgnoreCase))
                {
                    this.logger.LogInformation("Os just gets restarted. Begin to install Deem and do double reboot.");
                    // Reset before installing, so a later first alert that cannot display does not
                    // install again unless the flag is set to True again.
                    this.registryManager.SetValue(installerRegistry, "IsServiceStartingAfterOsRestarted", "False");
                    await this.InstallDeemAsync(this.deemPathProvider.GetDeemInstallerPath()).ConfigureAwait(false);
                }
                else
                {
                    this.logger.LogDebug("Current IsServiceStartingAfterOsRestarted flag is set as {isServiceStartingAfterOsRestarted}. Will not do double reboot.", isServiceStartingAfterOsRestarted);
                }
            }
        }

        private void UnsubscribeRegularTimer()
        {
            this.logger.LogInformation("Unsubscribe regular Deem installation timer.");
            // Removes every timer event under this EventKey, so no further ticks run for it.
            this.timerTask.UnsubscribeAllEvents(this.EventKey);
        }

        private async Task<bool> IsRebootNotifyDisabledAsync()
        {
            // The combined key is "silentenrollment.rebootnonotify".
            var settingKey = "silentenrollment" + "." + "rebootnonotify";
            var isRebootNoNotifyDisabledStr = await this.agentSettingBusiness.GetSettingsAsync(settingKey).ConfigureAwait(false);
            // A missing setting counts as false. Only a case-insensitive "true" skips the
            // notification and installs with reboot directly.
            var isRebootNoNotifyDisabled = isRebootNoNotifyDisabledStr?.Value.Equals("true", StringComparison.OrdinalIgnoreCase) ?? false;
            this.logger.LogDebug("Current value for rebootNoNotify setting {settingKey} is {rebootNoNotify}.", settingKey, isRebootNoNotifyDisabled);
            return isRebootNoNotifyDisabled;
        }
    }
}
