/*
 * Runs one device's update cycle for the agent and the SFD component. It decides when a server
 * download may be tried, using a random delay and a once-a-day spacing. It looks for a package
 * already staged on disk or named in the registry, and downloads agent and SFD MSI packages over
 * BITS or HTTPS to fixed staged paths. It then waits for upgrades to be unblocked, checks package
 * signatures and runs msiexec through cmd.exe for each staged package. State shared between calls
 * is the FirstDownloadAfterStartup flag, the current updater process, and timestamps and errors
 * copied from the UpdateContext into updateContextProvider. Expected failures surface as
 * UpdateContextException with an UpdateError category, and unexpected exceptions are wrapped into
 * one.
 */
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.SystemAppsUpgrade;
using VELVEREN.Win32.Unified.Helper;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.CertificateWrapper;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Helper;
using VELVEREN.Win32.Utilities.MSI;
using VELVEREN.Win32.Utilities.OverrideConfig;
using VELVEREN.Win32.Utilities.RegistryManager;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Common;
using EvviNo.Hub.Common.Extensions;
using EvviNo.Hub.Shared;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
using System.Collections.Generic;
using EvviNo.Hub.UpdateManager.Bits;
using VELVEREN.Win32.Utilities.FeatureHelper;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Business.Events.SfdDetails;
using EvviNo.Hub.Win32Agent.Common.Rest;

namespace EvviNo.Hub.UpdateManager
{
    /// <summary>
    /// Holds per-instance state, so one instance should serve the whole update cycle: the startup
    /// flag and the updater process persist between calls.
    /// </summary>
    public class UpdaterHandlers : IUpdaterHandlers
    {
        /// <summary>
        /// Supplies the device identifiers used in server URLs and the initialized and enrollment
        /// checks.
        /// </summary>
        private readonly IUnifiedHelper unifiedHelper;
        /// <summary>
        /// registry manager instance
        /// </summary>
        private readonly IRegistryManager registryManager;

        /// <summary>
        /// file system wrapper instance
        /// </summary>
        private readonly IFileSystemWrapper fileSystemWrapper;

        /// <summary>
        /// process helper instance
        /// </summary>
        private readonly IProcessHelper processHelper;

        /// <summary>
        /// Receives copies of NextDownloadAttempt, LastDownloadAttempt, error type, description and
        /// state, so values set on the context are mirrored here as well.
        /// </summary>
        private readonly IUpdateContextProvider updateContextProvider;

        /// <summary>
        /// Source of the tunables read by this class: MaxBlockUpgrades, UpdateRetryDelay and
        /// UpdateRandomDelay, each with a default used when no override exists.
        /// </summary>
        private readonly IOverrideConfig configOverride;

        /// <summary>
        /// Supplies the ContinueUpgradeEvent that gates execution and the cancellation token used
        /// while waiting for msiexec.
        /// </summary>
        private readonly IWin32TaskScheduler taskScheduler;

        private readonly IHelper helper;

        private readonly IServiceProvider serviceProvider;

        /// <summary>
        /// Instance of Datetime Provider
        /// </summary>
        private readonly IDateTimeProvider dateTimeProvider;

        /// <summary>
        /// Class ILogger
        /// </summary>
        private readonly ILogger<UpdateManager> logger;

        /// <summary>
        /// Folder where downloaded and custom agent packages are staged; fixed at construction.
        /// </summary>
        private readonly string updatesFolder;

        /// <summary>
        /// Staged agent package path that the local check, the custom-update rename and the
        /// non-seeded download all use.
        /// </summary>
        private readonly string hubAgentUpdateFilePath;

        /// <summary>
        /// Staged SFD package path; the BITS/HTTPS download writes here, and the bundled installer
        /// may be copied over it before install.
        /// </summary>
        private readonly string sfdUpdateFilePath;

        /// <summary>
        /// Running agent version, captured once and reported to the server in both download paths.
        /// </summary>
        private readonly string agentVersion;

        /// <summary>
        /// Starts true, so the first scheduling after process start uses the four-hour rule;
        /// UpdateNextDownloadAttemptTimeAsync clears it and sets it back to true on the
        /// image-scenario precondition failure.
        /// </summary>
        public bool FirstDownloadAfterStartup { get; set; } = true;

        /// <summary>
        /// Last cmd.exe process started for an install; it is disposed and replaced before each new
        /// install.
        /// </summary>
        public Process UpdaterProcess { get; private set; }

        /// <summary>
        /// Used to stop the agent's non-service components before the agent package installs.
        /// </summary>
        private readonly IStopAgentHelper stopAgentHelper;

        private readonly ICertificateWrapper certificateWrapper;

        /// <summary>
        /// Reports installed, bundled and staged SFD versions, the bundled installer path and
        /// whether SFD is delivered via the hub.
        /// </summary>
        private readonly ISfdUtility sfdUtility;
        /// <summary>
        /// checks whether another msi is running
        /// </summary>
        private readonly IMsiInProgress msiInProgress;

        /// <summary>
        /// Sends the installed SFD version after an SFD install finishes.
        /// </summary>
        private readonly ISfdDetailsHandler sfdDetailsHandler;

        /// <summary>
        /// Primary downloader for system-app packages unless the DisableBits feature key is set;
        /// HTTPS is the fallback.
        /// </summary>
        private readonly IBitsDownloader bitsDownloader;

        /// <summary>
        /// Read for the DisableBits feature key on every download.
        /// </summary>
        private readonly IFeatureHelper featureHelper;

        /// <summary>
        /// Only stores the dependencies and derives the staging paths, which stay fixed for the
        /// instance's lifetime.
        /// </summary>
        public UpdaterHandlers(IUnifiedHelper unifiedHelper, IRegistryManager registryManager,
            IFileSystemWrapper fileSystemWrapper, IProcessHelper processHelper, IHelper helper,
            IUpdateContextProvider updateContextProvider, IOverrideConfig configOverride,
            IWin32TaskScheduler taskScheduler,
            IServiceProvider serviceProvider,
            IDateTimeProvider dateTimeProvider, ILogger<UpdateManager> logger,
            IStopAgentHelper stopAgentHelper, ICertificateWrapper certificateWrapper,
            ISfdUtility sfdUtility, IMsiInProgress msiInProgress, ISfdDetailsHandler sfdDetailsHandler, IBitsDownloader bitsDownloader, IFeatureHelper featureHelper)
        {
            this.unifiedHelper = unifiedHelper;
            this.registryManager = registryManager;
            this.fileSystemWrapper = fileSystemWrapper;
            this.processHelper = processHelper;
            this.helper = helper;
            this.updateContextProvider = updateContextProvider;
            this.configOverride = configOverride;
            this.taskScheduler = taskScheduler;
            this.dateTimeProvider = dateTimeProvider;
            this.serviceProvider = serviceProvider;
            this.logger = logger;

            this.stopAgentHelper = stopAgentHelper;

            this.certificateWrapper = certificateWrapper;

            this.sfdUtility = sfdUtility;
            this.msiInProgress = msiInProgress;
            this.sfdDetailsHandler = sfdDetailsHandler;
            this.featureHelper = featureHelper;
            // Read once, so an in-place upgrade only changes the reported version after the
            // process restarts.
            agentVersion = this.helper.AgentVersion;

            updatesFolder = this.helper.AgentUpdatesPath;
            // UpdateAgentAsync and LaunchProcessToInstallNewAgentAsync build their own package
            // path from AgentBinaryPath instead of reading this field.
            hubAgentUpdateFilePath = Path.Combine(updatesFolder, "LanvarenAgent.msi");
            sfdUpdateFilePath = this.helper.SfdUpdateFilePath;
            this.bitsDownloader = bitsDownloader;
        }

        /// <summary>
        /// Gets sytem apps upgrade response asynchronously
        /// </summary>
        public async Task<SystemAppsUpgradeResponse?> GetSystemAppsUpgradeResponseAsync()
        {
            // A client is resolved for each call and disposed at the end; the infinite timeout
            // keeps a slow server response from being cut off by the client's default timeout.
            using (var restClient = serviceProvider.GetService<IUemSecureRestClient>()!)
            {
                restClient.SetTimeout(Timeout.InfiniteTimeSpan);

                string strServerName = helper.GetServerName();
                // The UUID becomes a path segment of the system-apps-upgrade endpoint on the
                // configured server.
                string deviceUuid = await unifiedHelper.GetDeviceUuidAsync().ConfigureAwait(false);
                string uri = "https://" + strServerName +
                             string.Format("/devicesgateway/devices/{0}/system-apps-upgrade", deviceUuid);

                var installedSystemApps = new List<InstalledSystemAppDetails>();
                // Starting the installed-SFD lookup here lets it run while the agent entry is
                // built; it is awaited on the next line but one.
                var bundledSfdVersion = sfdUtility.GetInstalledSfdVersionAsync().ConfigureAwait(false);
                // The request always lists exactly two apps: the agent with its own version and
                // SFD with its installed version.
                installedSystemApps.Add((new InstalledSystemAppDetails() { AppName = SystemApplicationName.ValneRia, Version = agentVersion }));
                installedSystemApps.Add((new InstalledSystemAppDetails() { AppName = SystemApplicationName.SFD, Version = (await bundledSfdVersion).ToString() }));
                var requestObject = new SystemAppsUpgradeRequest() { InstalledSystemApps = installedSystemApps };
                var request = JsonConvert.SerializeObject(requestObject);

                logger.LogInformation("Trying to get system app updates through {Uri}. Request: {Request}", uri, request);

                // Post and get response
                var response = await restClient.PostAsJsonAsync(uri, requestObject).ConfigureAwait(false);

                // Any non-success status becomes UpdateRetrievalError, so DownloadUpdateAsync's
                // caller sees it as a retrieval failure rather than "no update".
                if (!response.IsSuccessStatusCode)
                {
                    logger.LogError(
                        "Error occured while retrieving system apps updates info. StatusCode: {StatusCode}",
                        response.StatusCode);

                    throw new UpdateContextException(UpdateError.UpdateRetrievalError,
                        "Error while checking system apps updates");
                }

                // The result is nullable per the signature; it is passed on unchanged.
                var upgradeResponse = await response.ReadAsJsonAsync<SystemAppsUpgradeResponse>().ConfigureAwait(false);

                // Serialized again only so that the log entry shows the parsed content.
                var serializedResponse = JsonConvert.SerializeObject(upgradeResponse);

                logger.LogInformation("Got response from {Uri} successfully. Response: {Resp}", uri,
                    serializedResponse);

                return upgradeResponse;
            }
        }

        /// <summary>
        ///
        /// Schedules the next update download attempt. A pseudorandom delay is added to the
        /// next update attempt time to distribute update attempts across devices to avoid
        /// load spikes on the server.
        ///
        /// Next Downlod Attempt time = EarliestDownloadTime + RandomDelay(20,3600) seconds
        /// where EarliestDownloadTime is now when retrying or when there was no previous attempt,
        /// LastDownloadAttempt + 4 hours (bounded to now .. now + 1 day) for the first attempt
        /// since process startup, and now + 23 hours otherwise.
        /// </summary>
        public async Task UpdateNextDownloadAttemptTimeAsync(UpdateContext updateContext)
        {
            // Example with delay 600s. Retrying, or never attempted: next = now + 10m. First call
            // after startup with the last attempt 2h ago: last + 4h = now + 2h, which is in range,
            // so next = now + 2h10m. Last attempt 10h ago: last + 4h lies in the past and clamps
            // to now, so next = now + 10m. Later calls: next = now + 23h10m.
            var now = dateTimeProvider.NowOffset;
            var earliestDownloadTime = now;

            // Random delay to distribtute download load on server being queued at same time.
            var delay = this.GetRandomDelay();

            // A retry, or a context that was never attempted (MinValue), skips both rules and uses
            // now plus the delay only.
            if (updateContext.StateStatus != UpdateStatus.Retrying &&
                updateContext.LastDownloadAttempt != DateTimeOffset.MinValue)
            {
                if (FirstDownloadAfterStartup)
                {
                    // If this is the first attempt after process startup try immediately or as soon as 4 hours have elapsed since they last attempt
                    logger.LogDebug("First download attempt after startup.");
                    // The four hours are added as whole seconds (14400).
                    earliestDownloadTime = updateContext.LastDownloadAttempt.AddSeconds(
                        (int)TimeSpan.FromHours(4).TotalSeconds);
                    // A result in the past, or more than a day ahead (for example after the clock
                    // moved back), falls back to now so the wait never exceeds one day.
                    if (earliestDownloadTime < now || earliestDownloadTime > now.AddDays(1))
                    {
                        earliestDownloadTime = now;
                    }
                }
                else
                {
                    // Add 23 hours to the current time to guarantee no more than one update and update
                    // attempt per day. If the host is powered off at the nominal update time it will wake up
                    // and update at the next process start
                    earliestDownloadTime += TimeSpan.FromSeconds((int)TimeSpan.FromHours(23).TotalSeconds);
                }
            }

            // The random delay is added on every path, so devices spread out even when they start
            // at the same moment.
            updateContext.NextDownloadAttempt = earliestDownloadTime + delay;
            updateContextProvider.NextDownloadAttempt = updateContext.NextDownloadAttempt;

            // The logged time and offset leave out the random delay, so the stored
            // NextDownloadAttempt is later than the logged one by that delay.
            logger.LogInformation(
                "Next attempt timestamp is {nextAttempt} which is ({delay} hh:mm:ss from now. Last download attempt: {lastDownloadAttempt}",
                earliestDownloadTime.ToString("u"), (earliestDownloadTime - now),
                updateContext.LastDownloadAttempt.ToString("u"));

            // NextDownloadAttempt has already been stored when this precondition throws, so a
            // skipped image-scenario check still advances the schedule.
            if (updateContext.IsImageScenario &&
                !await unifiedHelper.GetAgentInitializedAsync().ConfigureAwait(false))
            {
                // Resetting the flag makes the next scheduling after enrollment use the startup
                // rule again instead of waiting 23 hours.
                this.FirstDownloadAfterStartup = true;

                throw new UpdateContextException(UpdateError.PreconditionFailure,
                    "Skipping update check because not enrolled and is image scenario.");
            }

            // Cleared only when no exception was thrown, so a failed precondition keeps the
            // startup behavior for the next call.
            this.FirstDownloadAfterStartup = false;
        }

        /// <summary>
        /// Checks for local update System or Custom
        /// </summary>
        public async Task CheckForLocalUpdateAsync(UpdateContext updateContext)
        {
            // The method returns normally whether or not a local package is found; callers cannot
            // tell the two apart from the result.
            logger.LogInformation("Checking for already staged or custom updates.");

            try
            {
                // Check for all staged Sec downloader updates
                var hubAgentUpdateExist = fileSystemWrapper.IsFileExists(hubAgentUpdateFilePath);

                // The SFD package alone counts as a local update only when SFD delivery via the
                // hub is enabled and the staged SFD file exists.
                if (!hubAgentUpdateExist)
                {
                    // 1) Sfd should be configured to get Sfd from Hub and 2) Bundled Or seeded Sfd updater should exist.
                    hubAgentUpdateExist = await sfdUtility.IsSfdDeliveryViaHubEnabledAsync().ConfigureAwait(false) && fileSystemWrapper.IsFileExists(sfdUpdateFilePath);
                }
                // Check for already downloaded update
                if (hubAgentUpdateExist)
                {
                    // The staged file is left in place for the execution step to find.
                    logger.LogDebug("Existing update found.");
                    return;
                }

                // Runs only when nothing is staged; a success here means the custom package has
                // been moved into the staged agent path.
                if (CheckForCustomUpdate(updateContext) == true)
                {
                    logger.LogDebug("Existing custom update found.");
                    return;
                }
            }
            catch (Exception ex)
            {
                // Every failure, including one from the SFD delivery check, becomes a Setup error.
                throw new UpdateContextException(UpdateError.Setup, "Failure checking for updates", ex);
            }
        }
        /// <summary>
        /// Gates a remote download by the scheduled time, records the attempt, reschedules, then
        /// downloads; DeferUpdate is thrown when it is too soon.
        /// </summary>
        public async Task CheckForRemoteUpdateAsync(UpdateContext updateContext)
        {
            logger.LogInformation("Checking for remote updates. status: {stateStatus}",
                updateContext.StateStatus);

            try
            {
                // One timestamp is used for the gate, the logging and the new LastDownloadAttempt,
                // so they agree.
                var now = dateTimeProvider.NowOffset;

                // Update download time after agent startup
                if (FirstDownloadAfterStartup)
                {
                    // After a process restart the persisted LastDownloadAttempt is used to compute
                    // NextDownloadAttempt before the gate below; any precondition exception ends
                    // the method here.
                    await this.UpdateNextDownloadAttemptTimeAsync(updateContext).ConfigureAwait(false);
                }

                // MaxValue stands for "never attempted" and is used only in the log output.
                var timeSinceLastUpdateAttempt = updateContext.LastDownloadAttempt != DateTimeOffset.MinValue
                    ? now - updateContext.LastDownloadAttempt
                    : TimeSpan.MaxValue;

                // Only check for updates if we haven't downloaded an update too recently.
                // This prevents the system from constantly downloading updates in a restart loop
                if (now < updateContext.NextDownloadAttempt)
                {
                    // Example: NextDownloadAttempt = now + 1h30m gives a DeferUpdate carrying that
                    // earliest time; nothing is downloaded and LastDownloadAttempt is left
                    // unchanged.
                    logger.LogInformation(
                        "Too soon to update. Next download will be allowed in: {timeUntilNextDownload} hh:mm:ss. Last download time {lastDownloadTime} which is {timeSinceLast} hh:mm:ss ago",
                        (updateContext.NextDownloadAttempt - now).ToString("hh\\:mm\\:ss"),
                        updateContext.LastDownloadAttempt.ToString("u"),
                        timeSinceLastUpdateAttempt.ToString("hh\\:mm\\:ss"));

                    // Too soon to attempt re-download, defer.
                    throw new UpdateContextException(UpdateError.DeferUpdate,
                        $"Too soon to attempt download. Earliest download time is {updateContext.NextDownloadAttempt:u}");
                }

                // Reached when now has reached NextDownloadAttempt; the attempt time is recorded
                // before the download, so a failed download still counts as an attempt.
                logger.LogInformation(
                    "Allowing download attempt. It's been {lastDownloadAttempt} hh:mm:ss since the last download attempt.",
                    timeSinceLastUpdateAttempt.ToString("hh\\:mm\\:ss"));

                // Update LastDownloadAttempt when starting a new download. There is a race condition where multiple instances of the agent
                // might try an download simultaneously, however only one will start (due to file locks), and the extra download attempt
                // is harmless even if it occurs. However, due to the addition of a randomness to the next update time, this will not occur 
                // as it will always update the download time
                updateContext.LastDownloadAttempt = now;
                // Mirrored into the provider so that the next process start reads the new attempt
                // time.
                updateContextProvider.LastDownloadAttempt = updateContext.LastDownloadAttempt;

                // At this point FirstDownloadAfterStartup is false and LastDownloadAttempt equals
                // now, so the next attempt becomes now + 23h + delay, or now + delay when the
                // status is Retrying.
                await this.UpdateNextDownloadAttemptTimeAsync(updateContext).ConfigureAwait(false);

                // Download failures surface as UpdateContextException and pass through the rethrow
                // below unchanged.
                await DownloadUpdateAsync(updateContext).ConfigureAwait(false);
            }
            catch (UpdateContextException)
            {
                // Rethrowing unchanged keeps categories such as DeferUpdate and
                // PreconditionFailure.
                throw;
            }
            catch (Exception e)
            {
                // Any other exception is reported as a Setup error with the original kept as inner
                // exception.
                throw new UpdateContextException(UpdateError.Setup, "Failure checking for updates", e);
            }
        }

        /// <summary>
        /// Stages a one-time custom agent package named by the InstallerName value under the
        /// product's HKLM SOFTWARE key; the key is opened writable because the value is deleted
        /// afterwards.
        /// </summary>
        public bool CheckForCustomUpdate(UpdateContext updateContext)
        {
            using (var localKey = registryManager.OpenBaseKey(RegistryHive.LocalMachine))
            using (var subKey = registryManager.OpenSubKey(localKey, "SOFTWARE\\LANVAREN", true))
            {
                // A missing key or empty value returns false before the try, so the cleanup in
                // finally does not run for them.
                if (subKey == null)
                {
                    logger.LogInformation("Registry path not found: {path}", "SOFTWARE\\LANVAREN");
                    return false;
                }

                string? customUpdateFileName = registryManager.GetValue(subKey, "InstallerName")?.ToString();
                if (string.IsNullOrEmpty(customUpdateFileName))
                {
                    logger.LogInformation("No custom package info found.");
                    return false;
                }

                try
                {
                    // Path rule: a backslash at index 1 or later marks a full path, for example
                    // C:\pkg\custom.msi is used as is; custom.msi becomes
                    // updatesFolder\custom.msi. A name that starts with a backslash is treated as
                    // a bare file name.
                    logger.LogDebug("Custom installer name configured at: {customInstallerName}",
                        customUpdateFileName);

                    // 1. Get custom update package file path
                    string customUpdatePackagePath = customUpdateFileName.IndexOf('\\') >= 1
                        ? customUpdateFileName
                        : Path.Combine(updatesFolder, customUpdateFileName);

                    // 2. Rename update file name
                    if (!customUpdatePackagePath.Equals(hubAgentUpdateFilePath, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The move is skipped when the value already points at the staged path;
                        // the comparison ignores case.
                        if (!fileSystemWrapper.IsFileExists(customUpdatePackagePath))
                        {
                            logger.LogWarning("Could not find package at: {updateFilePath}.",
                                hubAgentUpdateFilePath);
                            return false;
                        }

                        logger.LogDebug("Renaming custom update file from: {customUpdatePackagePath}, {updateFilePath}",
                            customUpdatePackagePath, hubAgentUpdateFilePath);

                        // The file is moved rather than copied, so the custom package leaves its
                        // original location.
                        fileSystemWrapper.FileMove(customUpdatePackagePath, hubAgentUpdateFilePath);
                    }

                    // The final existence check covers both the moved file and the case where the
                    // value named the staged path directly.
                    if (fileSystemWrapper.IsFileExists(hubAgentUpdateFilePath))
                    {
                        logger.LogInformation("Custom installer succesffully staged.");
                        return true;
                    }
                    else
                    {
                        logger.LogWarning("Could not find package at: {updateFilePath}.",
                            hubAgentUpdateFilePath);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are logged and swallowed, and the method returns false.
                    logger.LogWarning(ex,
                        "Failed while handling (probably moving) custom package. Will delete and ignore.");
                }
                finally
                {
                    logger.LogDebug("Cleaning custom package info from registry");
                    // Runs after every outcome inside the try, so each registry entry is used at
                    // most once even when staging fails.
                    registryManager.DeleteValue(subKey, "InstallerName", false);
                }
            }

            // Reached after the catch or when the staged file was missing.
            return false;
        }

        /// <summary>
        /// Waits for upgrades to unblock (bounded), enforces a retry delay on repeated attempts,
        /// marks the context Completed, then installs whatever is staged.
        /// </summary>
        public async Task HandleExecutionAsync(UpdateContext updateContext)
        {
            logger.LogInformation("Determining whether to continue upgrade process.");

            var timer = new Stopwatch();
            timer.Start();
            // Default wait budget is 3600 seconds.
            var maxBlockUpgradesSeconds = configOverride.GetValue("MaxBlockUpgrades", 3600);

            // ensure if upgrades blocked, continue to check until unblocked per maxblockupgrades
            while (!await taskScheduler.ContinueUpgradeEvent
                       .WaitOneAsync(5000, taskScheduler.Cancellation).ConfigureAwait(false))
            {
                // Each wait lasts up to 5 seconds. Example: with the default budget, 3598s elapsed
                // leaves 2s remaining, so the loop waits again; after about 3603s the remainder is
                // negative and the upgrade proceeds although still blocked.
                int remainingSeconds = maxBlockUpgradesSeconds - (int)timer.Elapsed.TotalSeconds;
                if (remainingSeconds <= 0)
                {
                    logger.LogWarning(
                        "Timed out waiting for upgrades to unblock. Upgrade will proceed.");
                    break;
                }

                logger.LogInformation("Upgrades blocked. Will continue to wait for {timer} seconds",
                    remainingSeconds);
            }

            // The state becomes Executing only after the blocking wait, whether the event was
            // signalled or the wait timed out.
            updateContextProvider.StartOrContinue(updateContext, UpdateState.Executing);

            // From the second attempt on, the time since the last status change must reach
            // UpdateRetryDelay (default 300s).
            if (updateContext.UpdateAttempts > 1)
            {
                var now = dateTimeProvider.NowOffset;
                // Despite its name, this is the time elapsed since StateStatusTimestamp.
                var earliestExecutionTime = now - updateContext.StateStatusTimestamp;
                var updateRetryDelay = TimeSpan.FromSeconds(configOverride.GetValue("UpdateRetryDelay", 300));

                // Example: 120s elapsed against 300s gives DeferUpdate with 180s remaining,
                // reported as 00:03:00.
                if (earliestExecutionTime < updateRetryDelay)
                {
                    var remainingRetryTime = updateRetryDelay - earliestExecutionTime;
                    throw new UpdateContextException(UpdateError.DeferUpdate,
                        $"Too soon to attempt execution. Earliest execution time is {now.Add(remainingRetryTime).ToString("u")} which is {remainingRetryTime.ToString("hh\\:mm\\:ss")} hh:mm:ss from now");
                }

                logger.LogInformation("Retrying upgrade execution attempt: {updateAttempts}", updateContext.UpdateAttempts);
            }
            else
            {
                logger.LogInformation("Starting upgrade execution...");
            }

            logger.LogDebug("Update executed. Completing execution state.");
            // Completed is set before the install runs; later failures are recorded through
            // updateContextProvider.SetState, or as Started on the context when msiexec hangs.
            updateContext.StateStatus = UpdateStatus.Completed;

            // The enrollment query runs only when the context is not already an image scenario.
            bool imageScenario = updateContext.IsImageScenario ||
                                 await unifiedHelper.IsEnrollmentThroughAgentAsync().ConfigureAwait(false);

            await UpdateAgentAsync(imageScenario, updateContext).ConfigureAwait(false);
        }

        /// <summary>
        /// Installs the staged agent package, the staged SFD package, or both, after signature
        /// checks; it returns quietly when neither file exists.
        /// </summary>
        public async Task UpdateAgentAsync(bool imageScenario, UpdateContext updateContext)
        {
            // The package path comes from AgentBinaryPath\Update, which is resolved from the
            // registry on each call.
            string upgradeFilePath = Path.Combine(AgentBinaryPath, "Update",
                "LanvarenAgent.msi");

            string sfdUpdateFile = sfdUpdateFilePath;
            logger.LogInformation("UpdateAgentAsync: {imageScenario}, {upgradeFilePath}", imageScenario, upgradeFilePath);

            bool isHubAgentFileExist = fileSystemWrapper.IsFileExists(upgradeFilePath);
            bool isSfdAgentFileExist = fileSystemWrapper.IsFileExists(sfdUpdateFile);

            // Finding no package is logged but not thrown, so the caller sees a normal return.
            if (!isHubAgentFileExist && !isSfdAgentFileExist)
            {
                logger.LogError("Both Hub Agent and Sfd Agent update files not exist.");
                return;
            }

            logger.LogInformation("Starting agent update. Is Hub Agent update file exist: {isHubAgentFileExist}. Is Sfd Agent update file exist: {isSfdAgentFileExist}", isHubAgentFileExist, isSfdAgentFileExist);

            // Evaluated as (agent present and invalid) or (SFD present and invalid). If the agent
            // check fails, the SFD file is not checked, and any failure stops both installs.
            // ValidateMsiSignature has already recorded the failed state.
            if (isHubAgentFileExist && !ValidateMsiSignature(upgradeFilePath) || (isSfdAgentFileExist && !ValidateMsiSignature(sfdUpdateFile)))
            {
                return;
            }

            // The agent installs first, after its non-service components are stopped.
            if (isHubAgentFileExist)
            {
                await stopAgentHelper.StopAgentNonServicesAsync(false).ConfigureAwait(false);
                await this.LaunchProcessToInstallNewAgentAsync(updateContext).ConfigureAwait(false);
            }

            // A stuck agent install throws and skips this SFD install; other agent install
            // exceptions are absorbed, so SFD still runs.
            if (isSfdAgentFileExist)
            {
                await this.LaunchProcessToInstallSfdAgentAsync(updateContext).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// It Verifies signed certificate.
        /// </summary>
        /// <param name = "updatePath" > The update package path.</param>
        private bool ValidateMsiSignature(string updatePath)
        {
            // Returns true or false and never throws; each failure is recorded on
            // updateContextProvider before returning.
            try
            {
                // An unverified package is thrown and caught just below, so it shares the failure
                // reporting path.
                if (!certificateWrapper.VerifySignedCertificate(updatePath))
                {
                    throw new UpdateContextException(UpdateError.InvalidSignature, "Update package is not signed by trusted CA");
                }

                logger.LogError("Msi signature validation completed successfully for : {appPath}", updatePath);
                return true;
            }
            catch (UpdateContextException uceEx)
            {
                // Signature failures are recorded as InvalidSignature.
                logger.LogError(uceEx, "Update package has invalid signature");
                updateContextProvider.ErrorType = UpdateError.InvalidSignature;
                updateContextProvider.ErrorDescription = "Update package has invalid signature";
            }
            catch (Exception ex)
            {
                // Any other exception during verification is recorded as an Execution error.
                logger.LogError(ex, "Exception");
                updateContextProvider.ErrorType = UpdateError.Execution;
                updateContextProvider.ErrorDescription = "Exception while validating signature of update package.";
            }

            // Both failure paths mark the Executing state as Failed before returning false.
            updateContextProvider.SetState(UpdateState.Executing, UpdateStatus.Failed);
            logger.LogError("Msi signature validation failed for : {appPath}", updatePath);
            return false;
        }

        /// <summary>
        /// Builds the msiexec command for the agent package and hands it to the shared install
        /// routine.
        /// </summary>
        private async Task LaunchProcessToInstallNewAgentAsync(UpdateContext updateContext)
        {
            string agentPath = Path.Combine(AgentBinaryPath, "Update",
                "LanvarenAgent.msi");
            // The verbose MSI log goes to a fixed file name, so each agent install overwrites or
            // appends to the same log.
            string msiLogFilePath = GetUpdateLogFilePath();

            // "start /wait" makes cmd.exe stay alive until msiexec ends, so waiting on cmd.exe
            // means waiting on the install; /quiet shows no UI and /l*v writes a verbose log.
            string cmdLine = $"/c start /wait msiexec.exe /i \"{agentPath}\" /quiet /l*v {msiLogFilePath} ";

            logger.LogInformation("Launching Hub update- Running cmd.exe with: {commandLine}", cmdLine);

            // cmd.exe is taken from the system directory by absolute path instead of the search
            // path.
            var msiStartInfo = new ProcessStartInfo(Path.Combine(Environment.SystemDirectory, "cmd.exe"), cmdLine)
            {
                WindowStyle = ProcessWindowStyle.Hidden
            };

            await this.InstallUpdatePackageAsync(msiStartInfo, updateContext, SystemApplicationName.ValneRia).ConfigureAwait(false);
        }

        /// <summary>
        /// Decides which SFD installer to use by comparing installed, bundled and available
        /// versions, then installs through msiexec unless another MSI is running.
        /// </summary>
        private async Task LaunchProcessToInstallSfdAgentAsync(UpdateContext updateContext)
        {
            string sfdUpdatePath = sfdUpdateFilePath;
            string sfdBundledInstallerPath = this.sfdUtility.GetBundledSfdInstallerFilePath();
            // The log name carries only the day, so installs on the same day share one log file.
            string sfdUpdateInstallLogFileName = $"SfdUpdate_{DateTime.Now:ddMMyyyy}.log";

            var bundledSfdVersion = this.sfdUtility.GetBundledSfdInstallerVersion();
            // The version supplied by the server wins; otherwise it is read from the staged
            // installer. A malformed server string makes the Version constructor throw.
            var availableSfdUpateVersion = string.IsNullOrEmpty(updateContext.SfdUpdateVersion) ? this.sfdUtility.GetSfdUpdateInstallerVersion() : new Version(updateContext.SfdUpdateVersion);
            var installedSfdVersion = await this.sfdUtility.GetInstalledSfdVersionAsync().ConfigureAwait(false);

            logger.LogInformation("Verifying whether to launch sfd installation. BundledSfdVersion: {bundledSfdVersion}, AvailableSfdUpdateVersion: {availableSfdUpateVersion}, InstalledSfdVersion: {installedSfdVersion}", bundledSfdVersion, availableSfdUpateVersion, installedSfdVersion);
            // Example: installed 2.2, available 2.1, bundled 2.2 skips the install with
            // InvalidVersion. Installed 2.0 with available 2.1 and bundled 2.2 continues to the
            // branches below.
            if (installedSfdVersion >= availableSfdUpateVersion && installedSfdVersion >= bundledSfdVersion)
            {
                logger.LogWarning("Skipping sfd installation. Installed sfd version: {installedSfdVersion}; Bundled sfd version: {bundledSfdVersion}, UEM available sfd version: {availableSfdVersionAtUem}", installedSfdVersion, bundledSfdVersion, availableSfdUpateVersion);
                throw new UpdateContextException(UpdateError.InvalidVersion, "Installed sfd version is higher or equal to the available sfd version at UEM and bundled sfd version.");
            }
            else if (availableSfdUpateVersion > bundledSfdVersion)
            {
                // Used for sending via check-in the sfd update version installed.
                logger.LogInformation("Seeded SFD version is higher than bundled sfd version. Seeded SFD will be installed.");
                // The staged seeded file is installed as downloaded; only the recorded version
                // changes.
                updateContext.SfdUpdateVersion = availableSfdUpateVersion.ToString();
            }
            else if (availableSfdUpateVersion < bundledSfdVersion)
            {
                logger.LogInformation("budnled SFD version is higher than seeded sfd version. Bundled SFD will be installed.");
                updateContext.SfdUpdateVersion = bundledSfdVersion.ToString();
                // The bundled installer overwrites the staged path, so the msiexec command below
                // always points at sfdUpdatePath.
                this.fileSystemWrapper.CopyFile(sfdBundledInstallerPath, sfdUpdatePath, true);
            }
            else
            {
                // With equal versions nothing is copied; the staged file is installed and the
                // bundled version is recorded.
                logger.LogInformation("Seeded SFD version and bundled sfd version are same. Bundled SFD will be installed.");
                // Used for sending via check-in the sfd update version installed.
                updateContext.SfdUpdateVersion = bundledSfdVersion.ToString();
            }

            // Log if there are any existing msi in this interval and re-try after some time. if some other msi is in progress. 
            if (this.msiInProgress.MsiAlreadyRunning())
            {
                // Thrown as an Execution error so the install is tried again on a later cycle.
                this.logger.LogError("Another msi process is running. Skipping the sfd installation. Installtion will be re-tried after sometime.");
                throw new UpdateContextException(UpdateError.Execution, "Another msi is in progress.");
            }

            // The SFD install log goes to the shared default logs folder.
            string sfdSetupLogFilePath = Path.Combine(CommonConstantsBase.DefaultLogsPath, sfdUpdateInstallLogFileName);
            string cmdLine = $"/c start /wait msiexec.exe /i \"{sfdUpdatePath}\" /quiet /l*v {sfdSetupLogFilePath} ";

            logger.LogInformation("Launching SFD update- Running cmd.exe with: {commandLine}", cmdLine);

            // Unlike the agent launch, this start disables shell execute and redirects both output
            // streams.
            var msiStartInfo = new ProcessStartInfo(Path.Combine(Environment.SystemDirectory, "cmd.exe"), cmdLine)
            {
                WindowStyle = ProcessWindowStyle.Hidden,
                RedirectStandardError = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
                CreateNoWindow = true,
            };
            // For SFD the shared routine also reports the installed SFD version once the process
            // finishes.
            await this.InstallUpdatePackageAsync(msiStartInfo, updateContext, SystemApplicationName.SFD).ConfigureAwait(false);
        }

        /// <summary>
        /// Starts the prepared cmd.exe process, waits up to five minutes for it, and reports the
        /// SFD version afterwards when SFD was installed.
        /// </summary>
        private async Task InstallUpdatePackageAsync(ProcessStartInfo startInfo, UpdateContext updateContext, SystemApplicationName applicationName)
        {
            // Fixed five-minute limit for each install; it is not configurable.
            var waitTimeout = TimeSpan.FromMinutes(5);

            try
            {
                // The previous process object is released before a new one is stored.
                UpdaterProcess?.Dispose();
                UpdaterProcess = null;
                UpdaterProcess = processHelper.Start(startInfo);

                // A false result is treated as the package still running; the case is then split
                // by whether the agent is shutting down.
                if (!await processHelper.WaitForProcessExitAsync("cmd", new Process[] { UpdaterProcess }, waitTimeout, true, this.taskScheduler.Cancellation, false).ConfigureAwait(false))
                {
                    // Kill may timeout due to msiexec being a service and agent shutting down (so don't trust)
                    // so we also check for process exit status when deciding if we are truly still updating
                    if (this.taskScheduler.Cancellation.IsCancellationRequested)
                    {
                        // Only set this to occur once (on graceful shutdown)
                        logger.LogInformation("Agent shutting down. Not waiting for {applicationName} msi process(used for upgrading) to complete.", applicationName.ToString());
                    }
                    else
                    {
                        // Setting Started on the context shows the update as still in progress
                        // instead of Completed.
                        updateContext.StateStatus = UpdateStatus.Started;

                        // Thrown as Execution and not caught below, so it reaches
                        // UpdateAgentAsync's caller and skips any later SFD install.
                        logger.LogError("msi process still running for {applicationName}. Kill failed. Cannot update it.", applicationName.ToString());
                        throw new UpdateContextException(UpdateError.Execution, "Updater stuck");
                    }
                }
                logger.LogInformation("Package update has been completed successfully for {applicationName}", applicationName.ToString());
                // Only SFD installs are followed by reading the installed version again and
                // sending it on.
                if (applicationName.Equals(SystemApplicationName.SFD))
                {
                    var installedSfdVersion = await this.sfdUtility.GetInstalledSfdVersionAsync().ConfigureAwait(false);
                    await this.sfdDetailsHandler.SendSfdDetailsAsync(installedSfdVersion.ToString()).ConfigureAwait(false);
                }
            }
            catch (UpdateContextException)
            {
                // Rethrown unchanged so the "Updater stuck" error keeps its category.
                throw;
            }
            catch (Exception ex)
            {
                // Other exceptions are recorded as a failed Executing state and absorbed, so the
                // caller continues.
                logger.LogError(ex, "Exception");
                updateContextProvider.ErrorType = UpdateError.Execution;
                updateContextProvider.ErrorDescription = "Exception on running or waiting for msi to complete.";
                updateContextProvider.SetState(UpdateState.Executing, UpdateStatus.Failed);
            }
        }

        /// <summary>
        /// Returns the agent MSI log path under CommonApplicationData and creates that folder when
        /// needed.
        /// </summary>
        private string GetUpdateLogFilePath()
        {
            // If the folder cannot be prepared, this bare file name is returned, which is relative
            // to the process working directory.
            string logFilePath = "HubMSIUpdate.log";
            try
            {
                string baseLogFilePath = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "LanvaRen",
                    "UnifiedAgent", "Logs");
                // Creating the folder first lets msiexec write its log there.
                fileSystemWrapper.CreateDirectory(baseLogFilePath);
                logFilePath = Path.Combine(baseLogFilePath, logFilePath);
            }
            catch
            {
                logger.LogError("Failed to get Updater Log file path, Default log path is used.");
            }

            return logFilePath;
        }

        /// <summary>
        /// Resolved on every read: INSTALLDIR from the registry plus AgentUI; the default install
        /// path plus AgentUI when the value is empty or the key is missing; after an exception, the
        /// exe folder if it is named AgentUI, otherwise the default.
        /// </summary>
        public string AgentBinaryPath
        {
            get
            {
                string? updaterPath = null;
                string? installDir = null;
                try
                {
                    // Opened read-only, because the value is only read here.
                    using (var subKey = registryManager.OpenSubKey("SOFTWARE\\LANVAREN", false))
                    {
                        if (subKey != null)
                        {
                            installDir = registryManager.GetValue(subKey, "INSTALLDIR")?.ToString();
                        }
                        else
                        {
                            logger.LogWarning(
                                "InstallDir registry key not found. Defaulting to default install location..");
                        }
                    }

                    // Covers both a missing key and an empty INSTALLDIR value.
                    if (installDir.IsNullOrEmpty())
                    {
                        installDir = EvviNo.Hub.Common.CommonConstants.DefaultAgentInstallPath;
                    }

                    // When no exception occurs, updaterPath is always set here, so the fallback
                    // below runs only after a failure.
                    updaterPath = Path.Combine(installDir, "AgentUI");

                }
                catch (Exception e)
                {
                    logger.LogError(e,
                        "Error retrieving install location. Defaulting to current exe location.");
                }

                if (string.IsNullOrEmpty(updaterPath))
                {
                    // BaseDirectory normally ends with a separator, so GetDirectoryName removes
                    // only that separator and GetFileName yields the exe's own folder name.
                    string exePath = AppDomain.CurrentDomain.BaseDirectory;
                    // This compares the name of the exe's folder with the plain word "AgentUI".
                    if (string.Equals(Path.GetFileName(Path.GetDirectoryName(exePath)), "AgentUI"))
                    {
                        updaterPath = exePath;
                    }
                    else
                    {
                        // A process running from another folder still targets the default install
                        // location.
                        updaterPath = Path.Combine(EvviNo.Hub.Common.CommonConstants.DefaultAgentInstallPath,
                            "AgentUI");
                    }
                }

                return updaterPath;
            }
        }

        /// <summary>
        /// Returns the scheduling delay: the configured override, or a generated value in the
        /// 20–3600 second range, or one hour if either lookup throws.
        /// </summary>
        private TimeSpan GetRandomDelay()
        {
            try
            {
                // Help in test, the random delay can be overridden in config
                int delay = configOverride.GetValue("UpdateRandomDelay", -1);
                // -1 means "not overridden"; any other configured value is used as is, so 0
                // removes the delay.
                if (delay == -1)
                {
                    // Bounds follow the helper's range handling; with these arguments the delay is
                    // at most about one hour.
                    delay = helper.GenerateRandomNumber(20, 3600);
                }

                return TimeSpan.FromSeconds(delay);
            }
            catch (Exception e)
            {
                // Failures are logged and not rethrown, so scheduling always gets a delay.
                logger.LogError(e, "Exception determining random delay. Using fixed 1 hour delay. ");
            }

            // Fall back to a fixed 1 hour delay.
            return TimeSpan.FromSeconds(3600);
        }

        /// <summary>
        /// Downloads packages to the staged paths and returns normally only when at least one
        /// package is on disk; otherwise it throws NoUpdateAvailable or DownloadError.
        /// </summary>
        private async Task DownloadUpdateAsync(UpdateContext updateContext)
        {
            try
            {
                // One client is used for the whole download and disposed when it finishes.
                using (var restClient = serviceProvider.GetService<IUemSecureRestClient>()!)
                {
                    restClient.SetTimeout(Timeout.InfiniteTimeSpan);

                    // Seeded SFD delivery uses the system-apps endpoint for both apps; otherwise
                    // only the agent is fetched from the legacy update endpoint.
                    var hasSeededSfd = await sfdUtility.IsSfdDeliveryViaHubEnabledAsync().ConfigureAwait(false);

                    if (hasSeededSfd)
                    {
                        var response = await GetSystemAppsUpgradeResponseAsync().ConfigureAwait(false);
                        bool updateAvailable = false;

                        // The agent update takes priority: when the agent has a download URL, the
                        // SFD update is skipped on this cycle.
                        var isHubUpdateAvailable = response.AvailableSystemApps.Any(x => x.AppName.Equals(SystemApplicationName.ValneRia) && !string.IsNullOrWhiteSpace(x.DownloadUrl));

                        foreach (var app in response.AvailableSystemApps)
                        {
                            // Entries without a download URL are ignored, so a response listing
                            // only such entries ends in NoUpdateAvailable.
                            if (!string.IsNullOrWhiteSpace(app.DownloadUrl))
                            {
                                switch (app.AppName)
                                {
                                    case SystemApplicationName.SFD:
                                        logger.LogInformation("Update available for SFD on UEM. Available sfd update version from UEM: {sfdUpdateVersion}.", app.AppVersion);
                                        if (isHubUpdateAvailable)
                                        {
                                            logger.LogInformation("Update available for both Hub and SFD. Hence skipping SFD update. We will try later for SFD update.");
                                            // Continuing skips both the download and the version
                                            // assignment for SFD.
                                            continue;
                                        }
                                        updateContext.SfdUpdateVersion = app.AppVersion;
                                        break;
                                    // Every app that is not SFD is handled here as the agent and
                                    // sets UpdateVersion.
                                    default:
                                        logger.LogInformation("Update available for Hub on UEM. Available Hub update version from UEM: {hubUpdateVersion}.", app.AppVersion);
                                        updateContext.UpdateVersion = app.AppVersion;
                                        break;
                                }
                                // ValneRia and SFD map to their staged paths; any other name
                                // yields null.
                                string appUpdateFilePath = GetAppUpdateFilePath(app.AppName);
                                logger.LogInformation("App updater path: {path} for app: {appName}", appUpdateFilePath, app.AppName);
                                bool isDownloadSuccess;
                                // The DisableBits feature key is read on every app and defaults to
                                // using BITS.
                                var bitsDisabled = this.featureHelper.GetFeatureKeyValue("DisableBits", false);
                                if (bitsDisabled)
                                {
                                    logger.LogInformation("BITS download disabled using https for upgrade.");
                                    // With BITS disabled, HTTPS is the only attempt and is not
                                    // retried.
                                    var result = await restClient
                                    .GetFileAsync(appUpdateFilePath, app.DownloadUrl)
                                    .ConfigureAwait(false);
                                    isDownloadSuccess = result.Item1;
                                }
                                else
                                {
                                    // BITS runs with no cancellation token, so an agent shutdown
                                    // does not stop it here.
                                    var result = await bitsDownloader.DownloadFileAsync(appUpdateFilePath, app.DownloadUrl, CancellationToken.None).ConfigureAwait(false);
                                    isDownloadSuccess = result.Item1;
                                    //Fallback
                                    if (!isDownloadSuccess)
                                    {
                                        // A failed BITS download is tried once more over HTTPS to
                                        // the same path and URL.
                                        var httpResult = await restClient.GetFileAsync(appUpdateFilePath, app.DownloadUrl).ConfigureAwait(false);
                                        isDownloadSuccess = httpResult.Item1;
                                    }
                                    else
                                    {
                                        logger.LogInformation("[BITS] {AppName} downloaded successfully via BITS", app.AppName);
                                    }
                                }
                                // Ensure if package existed
                                if (isDownloadSuccess && fileSystemWrapper.IsFileExists(appUpdateFilePath))
                                {
                                    // Both a reported success and a file present on disk are
                                    // required; either alone does not count as available.
                                    updateAvailable = true;
                                }
                                else if (isDownloadSuccess)
                                {
                                    // A success with no file leaves updateAvailable unchanged.
                                    this.logger.LogError("[BITS] Download reported success but file not found at {Path}", appUpdateFilePath);
                                }
                            }
                        }

                        // One successful app is enough to return normally, even if the other app's
                        // download failed.
                        if (updateAvailable)
                            return;

                        // Also thrown when downloads were attempted but all failed, so download
                        // failures here are reported as "no update".
                        throw new UpdateContextException(UpdateError.NoUpdateAvailable, "No update available");
                    }
                    else
                    {
                        // Check for remote update.
                        string strServerName = helper.GetServerName();
                        // Fixed value sent as the deviceType query parameter.
                        int deviceType = 12;
                        // This endpoint takes the device UDID, while the system-apps endpoint
                        // takes the UUID.
                        string deviceUid = await unifiedHelper.GetDeviceUdidAsync() .ConfigureAwait(false);
                        string updaterUrl = "https://" + strServerName +
                            string.Format("/DeviceServices/windowsagentupdate?deviceType={0}&uid={1}", deviceType, deviceUid);
                        // The running version is sent as the AGENTVERSION header with the request.
                        var headerData = new Dictionary<string, string> { { "AGENTVERSION", agentVersion } };
                        //Download file 
                        var result = await restClient.GetFileAsync(hubAgentUpdateFilePath, updaterUrl, headers: headerData).ConfigureAwait(false);
                        // Item1 is the success flag and Item2 the last HTTP status returned by
                        // GetFileAsync.
                        var isDownloadSuccess = result.Item1;
                        var lastStatusCode = result.Item2;

                        // Ensure if package existed
                        if (isDownloadSuccess && fileSystemWrapper.IsFileExists(hubAgentUpdateFilePath))
                        {
                            logger.LogInformation("Agent update available.");
                            return;
                        }

                        // A 404 from the server is read as "no update"; every other failure
                        // becomes DownloadError with the status in the message.
                        if (lastStatusCode == HttpStatusCode.NotFound)
                        {
                            throw new UpdateContextException(UpdateError.NoUpdateAvailable,
                                "No update available");
                        }

                        throw new UpdateContextException(UpdateError.DownloadError,
                            $"Download failed. Http result: {lastStatusCode}");
                    }
                }
            }
            catch (UpdateContextException)
            {
                // Rethrown unchanged so NoUpdateAvailable and DownloadError keep their meaning for
                // the caller.
                throw;
            }
            catch (Exception e)
            {
                // Unexpected exceptions, including from the system-apps request, are reported as
                // DownloadError.
                throw new UpdateContextException(UpdateError.DownloadError,
                    "Exception downloading or checking for remote update.", e);
            }
        }

        /// <summary>
        /// Maps an app to its fixed staged path so downloads land where UpdateAgentAsync and the
        /// SFD installer look.
        /// </summary>
        private string? GetAppUpdateFilePath(SystemApplicationName applicationName)
        {
            switch (applicationName)
            {
                case SystemApplicationName.ValneRia:
                    return hubAgentUpdateFilePath;
                case SystemApplicationName.SFD:
                    return sfdUpdateFilePath;
                // Any other app name has no staged path.
                default:
                    return null;
            }
        }
    }
}
