/*
 * Runs a scheduled install of the bundled DEM MSI, one run at a time, and reports the outcome as a
 * device event. The scheduler gets a five-minute cadence from GetRecurrenceIntervalAsync and calls
 * InstallAsync. InstallAsync takes a process-wide semaphore, reads the device UUID and the
 * installed product version, then passes a chain of gates: feature flag, privilege-elevation
 * profiles, pending reboot, standalone DEM, bundled file and version comparison. Only then does
 * InstallDemAsync run msiexec. A successful install writes DEM config files, sets a pending-reboot
 * marker through the registry manager that later runs check, and shows a restart toast for fresh
 * installs. A finally block publishes the result unless a gate marked the run as silent.
 */
using System;
using EvviNo.Hub.Shared;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VELVEREN.Win32.NortaRia.Dem.Provider;
using VELVEREN.Win32.Agent.Entity.Dem;
using VELVEREN.Win32.Agent.Entity.Process;
using VELVEREN.Win32.Agent.Entity.TimerThread;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Utilities.Dem;
using VELVEREN.Win32.Utilities.DeviceEventPublisherContract;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.MSI;
using VELVEREN.Win32.Utilities.RegistryManager;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Common;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace VELVEREN.Win32.TaskScheduler.ExternalApps.Apps.Dem
{
    /// <summary>
    /// Installer for Digital Employee Experience (DEM) that installs the bundled MSI when the device is missing a compatible DEM version.
    /// </summary>
    public class DemInstaller : BaseExternalAppInstaller
    {
        /// <summary>
        /// Static, so every DemInstaller instance in the process shares this one slot: at most one
        /// InstallAsync body runs at a time, and overlapping scheduler ticks are dropped rather
        /// than queued.
        /// </summary>
        private static readonly SemaphoreSlim InstallSemaphore = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Recurrence interval in minutes (typically 5 minutes).
        /// </summary>
        private const int InstallRetryIntervalMinutes = 5;

        /// <summary>
        /// Install timeout for the DEM installer process in milliseconds (10 minutes).
        /// </summary>
        private const int DemInstallTimeoutMs = 600000;

        private readonly IDemUtility demUtility;
        private readonly IProcessWrapper processWrapper;
        private readonly IMsiInProgress msiInProgress;
        private readonly IFeatureHelper featureHelper;
        private readonly IRegistryManager registryManager;
        private readonly IDemNotificationService notificationService;
        private readonly ILogger<DemInstaller> logger;
        private readonly IMsiUtility msiUtility;
        /// <summary>
        /// Supplies the device UUID stamped on every published result.
        /// </summary>
        private readonly IUnifiedHandler unifiedHandler;
        /// <summary>
        /// Receives the final DemOperationResult in InstallAsync's finally block.
        /// </summary>
        private readonly IDemDeviceEventClient demDeviceEventClient;
        /// <summary>
        /// Privilege-elevation profiles from this provider decide whether DEM is wanted on the
        /// device at all.
        /// </summary>
        private readonly IDemPrivilegeElevationPolicyProvider policyProvider;
        private readonly IHelper helper;

        /// <summary>
        /// Initializes a new instance of the <see cref="DemInstaller"/> class.
        /// </summary>
        public DemInstaller(
            IDemUtility demUtility,
            IProcessWrapper processWrapper,
            IMsiInProgress msiInProgress,
            IFeatureHelper featureHelper,
            IRegistryManager registryManager,
            IDemNotificationService notificationService,
            IMsiUtility msiUtility,
            IUnifiedHandler unifiedHandler,
            IDemDeviceEventClient demDeviceEventClient,
            IDemPrivilegeElevationPolicyProvider policyProvider,
            IHelper helper,
            ILogger<DemInstaller> logger)
        {
            Enforce.NotNull(demUtility, "demUtility");
            Enforce.NotNull(processWrapper, "processWrapper");
            Enforce.NotNull(msiInProgress, "msiInProgress");
            Enforce.NotNull(featureHelper, "featureHelper");
            Enforce.NotNull(registryManager, "registryManager");
            Enforce.NotNull(notificationService, "notificationService");
            Enforce.NotNull(policyProvider, "policyProvider");
            Enforce.NotNull(helper, "helper");
            Enforce.NotNull(logger, "logger");

            this.demUtility = demUtility;
            this.processWrapper = processWrapper;
            this.msiInProgress = msiInProgress;
            this.featureHelper = featureHelper;
            this.registryManager = registryManager;
            this.notificationService = notificationService;
            this.msiUtility = msiUtility;
            this.unifiedHandler = unifiedHandler;
            this.demDeviceEventClient = demDeviceEventClient;
            this.policyProvider = policyProvider;
            this.helper = helper;
            this.logger = logger;
        }

        /// <summary>
        /// Gets the event key used by the agent scheduler for DEM installs.
        /// </summary>
        public override EventKey EventKey => EventKey.DemInstall;

        /// <summary>
        /// Returns the recurrence interval for this scheduled external action.
        /// </summary>
        public override Task<(Recurrence recurrence, int interval)> GetRecurrenceIntervalAsync()
        {
            // Returns an already-completed task; the pair means "every InstallRetryIntervalMinutes
            // minutes", which is five.
            return Task.FromResult((Recurrence.Minutes, InstallRetryIntervalMinutes));
        }

        /// <summary>
        /// Executes the DEM install workflow and publishes status to the device event pipeline.
        /// </summary>
        public override async Task InstallAsync()
        {
            // A zero timeout makes WaitAsync return false at once when another run holds the
            // semaphore. This return sits outside the try whose finally calls Release, so a run
            // that did not acquire the slot never releases it.
            if (!await InstallSemaphore.WaitAsync(0).ConfigureAwait(false))
            {
                logger.LogDebug("DEM InstallAsync already running; skipping duplicate action.");
                return;
            }

            try
            {
                // This call and the version lookup below run outside the inner try. An exception
                // from either skips publishing and propagates to the caller, but the outer finally
                // still releases the semaphore.
                var deviceUUID = await this.unifiedHandler.FetchDeviceUuidAsync().ConfigureAwait(false);

                // Starts true; only the gates meant to stay silent clear it. These are the
                // MarkNotApplicable paths, pending reboot and same version.
                bool shouldPublishInstallStatus = true;
                // Stays empty when no product with the upgrade code below is installed. That empty
                // value goes into the payload Version and also disables the version comparison, so
                // the run is treated as a fresh install.
                string detecteMsiProductVersion = string.Empty;

                if (this.msiUtility.TryGetInstalledProductVersionByUpgradeCode("{205A19F0-B194-43A2-A3DE-B635379738EB}", out string installedMsiProductVersion))
                {
                    detecteMsiProductVersion = installedMsiProductVersion;
                }

                // Begins as Unknown with ExitCode 0. Every path that leaves
                // shouldPublishInstallStatus true later sets a real status, either through
                // SetResult or the catch block, so an Unknown result is never published.
                var result = new DemOperationResult<DemInstallStatus>
                {
                    DeviceUuid = deviceUUID,
                    TimestampUtc = DateTime.UtcNow,
                    Status = DemResult.Unknown,
                    Payload = new DemInstallStatus
                    {
                        Version = detecteMsiProductVersion,
                        Action = DemAction.Install,
                        ExitCode = 0
                    }
                };

                // Closes over result, so each call overwrites the status, reason and action of the
                // one object published in the finally block.
                void SetResult(DemResult status, string reasonStr, DemAction action = DemAction.Install)
                {
                    logger.LogInformation("{Status}: {Reason}", status, reasonStr);
                    result.Status = status;
                    result.Reason = reasonStr;
                    result.Payload.Action = action;
                }

                // Local function to handle common early-return scenarios.
                void MarkNotApplicable(string reasonStr)
                {
                    // Unlike the "installed is newer" and "MSI busy" cases, which also report
                    // NotApplicable, results from these gates are never published.
                    SetResult(DemResult.NotApplicable, reasonStr);
                    shouldPublishInstallStatus = false;
                }

                try
                {
                    try
                    {
                        bool isFeatureEnabled = this.IsDemInstallFeatureEnabled();
                        if (!isFeatureEnabled)
                        {
                            MarkNotApplicable("DEM Privilege Elevation feature flag is disabled.");
                            return;
                        }

                        // Any failure in the profile lookup comes back as false, so a provider
                        // error is treated like "no profiles" and the run ends silently.
                        bool hasProfiles = await this.IsDemProfileEnabledAsync();
                        if (!hasProfiles)
                        {
                            MarkNotApplicable("No DEM Privilege Elevation profile detected.");
                            return;
                        }

                        // After a successful install, InstallDemAsync sets this state. While it
                        // reports a pending reboot, every five-minute run stops here without
                        // publishing or reinstalling.
                        if (DemInstallStateStore.IsPendingReboot(this.registryManager, this.helper, this.logger))
                        {
                            this.logger.LogDebug("System is pending reboot; skipping DEM install status publish.");
                            shouldPublishInstallStatus = false;
                            return;
                        }

                        if (this.demUtility.IsStandaloneDemDetected())
                        {
                            MarkNotApplicable("Standalone DEM configuration detected; Hub-managed installation skipped.");
                            return;
                        }

                        // A null, empty or whitespace path all count as "no bundled installer".
                        string packagedFlexEnginePath = this.demUtility.GetBundledDemInstallerFilePath();
                        if (string.IsNullOrWhiteSpace(packagedFlexEnginePath))
                        {
                            MarkNotApplicable("DEM installer file not found in the expected path.");
                            return;
                        }

                        string packagedMsiVersion = this.msiUtility.GetMsiProductVersion(packagedFlexEnginePath);
                        this.logger.LogInformation(
                            "DEM version comparison: installed={InstalledVersion}, packaged={PackagedVersion}.",
                            detecteMsiProductVersion,
                            packagedMsiVersion);

                        bool isUpgrade = false, isSameVersion = false, isNewer = false;

                        // All four checks must pass for a comparison. If either version is missing
                        // or Version.TryParse rejects it, all three flags stay false, so the code
                        // below installs with isUpgrade false. System.Version compares a string
                        // with fewer components as lower than one that adds a zero component, so
                        // such a pair is treated as an upgrade, not as the same version.
                        if (!string.IsNullOrWhiteSpace(detecteMsiProductVersion)
                            && !string.IsNullOrWhiteSpace(packagedMsiVersion)
                            && Version.TryParse(detecteMsiProductVersion, out var installedVersion)
                            && Version.TryParse(packagedMsiVersion, out var packagedVersion))
                        {
                            isUpgrade = installedVersion < packagedVersion;
                            isSameVersion = installedVersion == packagedVersion;
                            isNewer = installedVersion > packagedVersion;
                        }

                        if (isSameVersion)
                        {
                            this.logger.LogDebug(
                                "DEM already installed and up to date (installedVersion={InstalledVersion}, packagedVersion={PackagedVersion}); skipping publish from installer.",
                                detecteMsiProductVersion,
                                packagedMsiVersion);

                            shouldPublishInstallStatus = false;
                            return;
                        }

                        // This NotApplicable result keeps shouldPublishInstallStatus true, so it
                        // is published, which tells the backend that a newer DEM is already
                        // present.
                        if (isNewer)
                        {
                            SetResult(DemResult.NotApplicable, "Installed DEM version is newer than packaged version");
                            return;
                        }

                        var processResult = await this.InstallDemAsync(packagedFlexEnginePath, isUpgrade).ConfigureAwait(false);
                        // -1 marks "no process result". The code never sees a real exit code of -1
                        // here, so the two cases stay apart.
                        result.Payload.ExitCode = processResult?.ExitCode ?? -1;

                        // InstallDemAsync returns null when msiexec is busy. A null from the
                        // process wrapper also lands here and is reported the same way.
                        if (processResult == null)
                        {
                            SetResult(DemResult.NotApplicable, "Another MSI operation is in progress; skipping DEM installation.");
                        }
                        else if (processResult.ExitCode == 0 || processResult.ExitCode == 3010)
                        {
                            SetResult(DemResult.Success, "DEM installation completed successfully; To finish setup, sign out and back in to Windows, or restart the PC.");
                            // The payload version moves to the packaged version only on success. A
                            // failed install keeps reporting the version that was already
                            // installed.
                            result.Payload.Version = packagedMsiVersion;
                        }
                        else
                        {
                            SetResult(DemResult.Failed, "DEM installer returned non-zero exit code.");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception in the gates or the install becomes a published Failed
                        // result rather than escaping, since shouldPublishInstallStatus is still
                        // true at that point.
                        SetResult(DemResult.Failed, "An exception occurred during DEM installation execution.");
                        logger.LogError(ex, "An exception occurred during DEM installation execution.");
                    }
                }
                finally
                {
                    // Restamped here so the published time is when the run finished. A ten-minute
                    // msiexec run would otherwise carry its start time.
                    result.TimestampUtc = DateTime.UtcNow;

                    // Publish errors are logged and swallowed, so a failing event pipeline cannot
                    // throw out of InstallAsync. The outer finally still runs.
                    try
                    {
                        if (shouldPublishInstallStatus)
                        {
                            await demDeviceEventClient.PublishDemInstallAsync(result);
                        }
                    }
                    catch (Exception ex)
                    {
                        this.logger.LogError(ex, "Failed to publish DEM install device event");
                    }
                }
            }
            finally
            {
                // Reached only after a successful WaitAsync, so each acquire has exactly one
                // release, even when an exception propagates from the UUID or version lookup.
                InstallSemaphore.Release();
            }
        }

        private bool IsDemInstallFeatureEnabled()
        {
            const bool defaultValue = false;
            const string featureKey = "DEMPrivilegeElevationFeatureFlag";

            // Passing false as the default means an absent or unset flag disables the installer.
            var enabled = this.featureHelper.GetFeatureKeyValue(featureKey, defaultValue);
            this.logger.LogInformation(
                "DEM Privilege Elevation feature flag status: {IsEnabled}.",
                enabled);

            return enabled;
        }

        /// <summary>
        /// Installs DEM using the provided installer path, and schedules a notification
        /// prompting the user to restart. Returns the process result or null if a
        /// dependent MSI operation is already running.
        /// </summary>
        /// <param name="installerPath">The full path to the packaged DEM MSI.</param>
        /// <param name="isUpgrade">If true, no restart toast is displayed.</param>
        /// <returns>A <see cref="ProcessResult"/>, or null if MSI is busy.</returns>
        private async Task<ProcessResult> InstallDemAsync(string installerPath, bool isUpgrade)
        {
            // Checked before any launch, because msiexec cannot run a second install while another
            // MSI operation holds the installer. The null return tells the caller to report "MSI
            // busy".
            if (this.msiInProgress.MsiAlreadyRunning())
            {
                this.logger.LogInformation("Another MSI operation is in progress; skipping DEM install attempt.");
                return null;
            }

            // Uses local time to the second, so each run gets its own verbose log under the
            // default logs folder. Runs do not overlap within the process because of the
            // semaphore.
            var logFileName = $"DemInstall_{DateTime.Now:ddMMyyyy_HHmmss}.log";
            var logFile = Path.Combine(CommonConstantsBase.DefaultLogsPath, logFileName);

            // /i installs the given package, /qn runs it with no UI, ADDLOCAL limits the install
            // to the FlexEngine feature, and /l*v writes a verbose log. Both paths are quoted so
            // spaces in them do not split the argument list.
            var arguments =
                $"/i \"{installerPath}\" /qn ADDLOCAL=\"FlexEngine\" WSONE_UEM_PE_MODE=1 /l*v \"{logFile}\"";

            this.logger.LogInformation(
                "Launching DEM installer via msiexec.exe with arguments: {Arguments}.",
                arguments);

            // The actual launch comes from the nested ProcessStartInfo. The wrapper is given a
            // wait timeout of DemInstallTimeoutMs, ten minutes.
            var processInProgressInformation = new ProcessStartInformation(
                string.Empty,
                string.Empty,
                string.Empty)
            {
                ProcessStartInfo = new System.Diagnostics.ProcessStartInfo
                    {
                        FileName = Path.Combine(this.helper.GetSystemDirectoryPath(), "msiexec.exe"),
                        Arguments = arguments,
                        CreateNoWindow = true,
                        WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden,
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true
                    },
                WaitforExitTimeOut = DemInstallTimeoutMs
            };

            var result = await this.processWrapper
                .StartProcessAsync(processInProgressInformation)
                .ConfigureAwait(false);

            this.logger.LogInformation(
                "DEM installer completed with ExitCode={ExitCode}, StdOut={StdOut}, StdErr={StdErr}.",
                result?.ExitCode,
                result?.StandardOutput,
                result?.StandardError);

            // A null result compares unequal to both codes and falls to the failure branch. The
            // success steps run in order: config files, then the pending-reboot marker that
            // InstallAsync checks on later runs, then the optional toast.
            if (result?.ExitCode == 0 || result?.ExitCode == 3010)
            {
                // 1) Create/update the configs right after a successful MSI install.
                await this.demUtility.EnsureDemConfigFilesAsync().ConfigureAwait(false);

                // 2) Record pending-reboot state.
                DemInstallStateStore.SetPendingReboot(this.registryManager);

                // 3) Only prompt for restart when this is a fresh install (not an upgrade).
                if (!isUpgrade)
                {
                    // Skipped for upgrades; isUpgrade is true only when both versions parsed and
                    // the installed one was lower.
                    await this.notificationService.ShowRebootToastAsync().ConfigureAwait(false);
                }
            }
            else
            {
                this.logger.LogError(
                    "DEM installer returned non-zero exit code: {ExitCode}.",
                    result?.ExitCode);

                // Defensive: ensure no pending-reboot flag remains on failure.
                DemInstallStateStore.ClearPendingReboot(this.registryManager);
            }

            return result;
        }

        private async Task<bool> IsDemProfileEnabledAsync()
        {
            try
            {
                var profiles = await this.policyProvider.GetAllProfilesAsync().ConfigureAwait(false);
                // A null collection and an empty one both mean "no profiles".
                return profiles != null && profiles.Any();
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to check DEM profile status via PolicyProvider.");
                return false;
            }
        }
    }
}
