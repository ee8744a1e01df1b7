/*
 * Runs the update cycle for the hub agent, and for the sfd package when sfd delivery via the hub
 * is enabled, as a state machine whose context is loaded and saved through the update context
 * provider. Each timer tick reports a changed running version to the server, starts or resumes the
 * context, then advances one step: None or Initializing, then Staging, Executing and Completing.
 * Exceptions become an error type and statuses on the context. A finally block then counts
 * attempts, saves the context and subscribes the next tick, and Cleanup removes staged packages
 * after completion or a failed staging.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.MSI;
using VELVEREN.Win32.Utilities.OverrideConfig;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Core.Business;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Common;
using EvviNo.Hub.Common.Extensions;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;

namespace EvviNo.Hub.UpdateManager
{
    /// <summary>
    /// Advances one step per timer tick, so a full update spans several ticks. The persisted
    /// context is the only record of progress between ticks and across agent restarts.
    /// </summary>
    public class UpdateManager : IUpdateManager
    {
        private readonly IFileSystemWrapper fileSystemWrapper;
        private readonly IOverrideConfig configOverride;
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly ITimerTask timerTask;
        /// <summary>
        /// Runs the actual updater process and the local and remote package checks.
        /// OnUpdateTimerAsync also reads its UpdaterProcess to skip ticks while an install is still
        /// running.
        /// </summary>
        private readonly IUpdaterHandlers updaterRunner;
        private readonly IUpdateContextProvider updateContextProvider;
        private readonly IDateTimeProvider dateTimeProvider;
        private readonly IHelper helper;
        private readonly ISfdUtility sfdUtility;
        private readonly IMsiUtility msiUtility;
        private readonly ILogger<UpdateManager> logger;
        /// <summary>
        /// Hub staging folder and the fixed MSI path inside it. Staging checks look at that path,
        /// and DeletePackage and CleanupTempFiles delete from it.
        /// </summary>
        private readonly string hubUpdatesFolder;
        private readonly string hubUpdateFilePath;
        /// <summary>
        /// Sfd staging folder and package path come straight from the helper and are only used when
        /// sfd delivery via the hub is enabled.
        /// </summary>
        private readonly string sfdUpdatesFolder;
        private readonly string sfdUpdateFilePath;

        /// <summary>
        /// The version of the running agent, read once. The staging checks compare package versions
        /// against it, VerifyUpdated compares it after an install, and it is what gets reported to
        /// the server.
        /// </summary>
        private readonly string agentVersion;

        /// <summary>
        /// Attempt ceiling. An evaluation stops once UpdateAttempts reaches it, and
        /// HandleReschedule switches to the long wait at that point.
        /// </summary>
        private readonly int maxUpgradeAttepts;
        /// <summary>
        /// Plain flag set around one evaluation in OnUpdateTimerAsync. A tick that arrives while it
        /// is set returns without doing anything.
        /// </summary>
        private bool updateCheckInProgress;

        public UpdateManager(
            IFileSystemWrapper fileSystemWrapper,
            IHelper helper,
            ITimerTask timerTask,
            IOverrideConfig configRegistryOverride,
            IAgentSettingBusiness agentSettingBusiness,
            IUpdaterHandlers updaterRunner,
            IUpdateContextProvider updateContextProvider,
            IDateTimeProvider dateTimeProvider,
            ISfdUtility sfdUtility,
            IMsiUtility msiUtility,
            ILogger<UpdateManager> logger)
        {
            this.fileSystemWrapper = fileSystemWrapper;
            this.timerTask = timerTask;
            this.configOverride = configRegistryOverride;
            this.agentSettingBusiness = agentSettingBusiness;
            this.updaterRunner = updaterRunner;
            this.updateContextProvider = updateContextProvider;
            this.dateTimeProvider = dateTimeProvider;
            this.helper = helper;
            this.sfdUtility = sfdUtility;
            this.msiUtility = msiUtility;
            this.logger = logger;

            // All paths and the agent version are fixed at construction, so later changes to the
            // helper's values are not seen by this instance.
            agentVersion = helper.AgentVersion;
            hubUpdatesFolder = helper.AgentUpdatesPath;
            hubUpdateFilePath = Path.Combine(hubUpdatesFolder, "LanvarenAgent.msi");
            sfdUpdatesFolder = helper.SfdUpdatesFolder;
            sfdUpdateFilePath = helper.SfdUpdateFilePath;

            // Read once with a default of 5, so a changed override only takes effect for a new
            // instance.
            maxUpgradeAttepts = configOverride.GetValue("MaxUpgradeAttempts", 5);
        }

        /// <summary>
        /// Runs the first tick directly. Every later tick comes from the timer subscription made in
        /// HandleReschedule.
        /// </summary>
        public async Task StartCheckForUpdatesAsync(IWin32TaskScheduler taskScheduler, CancellationToken cancellation)
        {
            try
            {
                logger.LogInformation("UpdateManager task started.");

                // Any exception that escapes the tick's own handlers ends here and is only logged,
                // so this method never throws to its caller.
                await OnUpdateTimerAsync(cancellation).ConfigureAwait(false);
            }
            catch (TaskCanceledException)
            {
                // Cancellation is expected on agent shutdown and is logged at information level
                // rather than as an error.
                logger.LogInformation("Update Thread cancelled.");
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(StartCheckForUpdatesAsync));
            }
        }

        /// <summary>
        /// Reports the running version to the server whenever it differs from the last version
        /// recorded in the context. This is how a completed upgrade gets announced after the agent
        /// restarts.
        /// </summary>
        private async Task CheckAndNotifyServerIfVersionChangedAsync(UpdateContext updateContext)
        {
            try
            {
                // The comparison ignores case, and a null or empty recorded version always
                // triggers a report. For example, a recorded "2.3.0" against a running "2.4.0"
                // triggers one.
                if (string.IsNullOrEmpty(updateContext.LastReportedHubVersion) ||
                    !updateContext.LastReportedHubVersion.Equals(agentVersion, StringComparison.OrdinalIgnoreCase))
                {
                    logger.LogInformation(
                        "Current Hub version {CurrentVersion} differs from last reported version {LastReported}. Notifying server immediately.",
                        agentVersion,
                        updateContext.LastReportedHubVersion ?? "none");

                    // Trigger immediate notification to server about current version
                    await updaterRunner.GetSystemAppsUpgradeResponseAsync().ConfigureAwait(false);

                    // Update last reported version
                    updateContext.LastReportedHubVersion = agentVersion;
                    // The new version is recorded only after the server call returns. If the call
                    // throws, nothing is saved and the next tick tries again.
                    updateContextProvider.Save(updateContext);
                }
                else
                {
                    logger.LogDebug("Server already notified of current Hub version {Version}. No immediate notification needed.", agentVersion);
                }
            }
            catch (Exception ex)
            {
                // Failures are swallowed here so that a failed report never blocks the state
                // machine that follows.
                logger.LogError(ex, "Error notifying server of current version. Will retry on next update check.");
            }
        }

        /// <summary>
        /// One tick: guard against overlap, load the context, report the version, start or
        /// continue, evaluate one state. The finally block always reschedules, cleans up and clears
        /// the flag, whichever exception path was taken.
        /// </summary>
        public async Task OnUpdateTimerAsync(CancellationToken cancellation)
        {
            // Both early returns happen before the try block, so this call neither saves the
            // context nor subscribes another tick.
            if (updateCheckInProgress)
            {
                logger.LogWarning("Update check is still in progress. Skipping check.");
                return;
            }
            else if (updaterRunner.UpdaterProcess != null && !updaterRunner.UpdaterProcess.HasExited)
            {
                // A live updater process means the Executing step is still under way, so
                // evaluating now could start a second install.
                logger.LogWarning("Update is still in progress. Skipping check.");
                return;
            }

            // The context is loaded before the flag is set, so a failing Load leaves the flag
            // clear.
            var updateContext = updateContextProvider.Load();

            // Set only after the guards pass, and cleared at the end of the finally block.
            updateCheckInProgress = true;

            // Handle state
            try
            {
                // Check if current version differs from last reported version - notify immediately
                await CheckAndNotifyServerIfVersionChangedAsync(updateContext).ConfigureAwait(false);

                // Must run before EvaluateStateAsync. It resets a finished or empty context, turns
                // Failed into Retrying and clears the last error, so the evaluation starts from a
                // clean status.
                StartOrContinue(updateContext);

                // The image-scenario setting is read only while the flag is false. Once it is true
                // it is not read again here, and ClearContext does not reset it.
                if (!updateContext.IsImageScenario)
                {
                    updateContext.IsImageScenario = await agentSettingBusiness.GetSettingAsync("isWindows8ImageScenario", false).ConfigureAwait(false);
                }

                // Advances exactly one state. Any step's UpdateContextException is mapped by the
                // catch below.
                await EvaluateStateAsync(updateContext).ConfigureAwait(false);
            }
            catch (UpdateContextException ex)
            {
                // Expected errors: the error type decides whether statuses become Retrying or
                // Failed before HandleReschedule counts the attempt.
                HandlerUpdateContextException(ex, updateContext);
            }
            catch (TaskCanceledException)
            {
                // Both cancellation cases map to Shutdown, which leaves the statuses unchanged. An
                // interrupted update therefore resumes in the same state after restart instead of
                // being counted as a failure.
                if (updateContext.State == UpdateState.Executing)
                {
                    HandlerUpdateContextException(
                        new UpdateContextException(UpdateError.Shutdown, "Process being cancelled during execution. This is expected since the updater will perform an agent restart."),
                        updateContext);
                }
                else
                {
                    HandlerUpdateContextException(
                        new UpdateContextException(UpdateError.Shutdown, "Unexpected agent shutdown during update. Will resume after restart."),
                        updateContext);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Unexpected UpdateManager exception");
                // Keeps an existing error type if it ranks above Execution in the enum order,
                // otherwise uses Execution. For example, a prior None becomes Execution.
                updateContext.ErrorType = updateContext.ErrorType > UpdateError.Execution
                                            ? updateContext.ErrorType
                                            : UpdateError.Execution;
                updateContext.ErrorDescription = "Unexpected UpdateManager exception: " + ex.Message;
                // Retrying overall and Failed for the step makes HandleReschedule count this tick
                // as an attempt.
                updateContext.OverallStatus = UpdateStatus.Retrying;
                updateContext.StateStatus = UpdateStatus.Failed;
            }
            finally
            {
                // Rescheduling runs before Cleanup. HandleReschedule saves the context, and
                // Cleanup may then clear versions and save again.
                HandleReschedule(updateContext, cancellation);
                Cleanup(updateContext);
                logger.LogInformation("Leaving update check.");

                // Cleared last, so a tick fired from the subscription made above is only skipped
                // if it arrives before this line.
                updateCheckInProgress = false;
            }
        }

        /// <summary>
        /// Counts a failed tick as an attempt, picks the next delay, stores the context and
        /// subscribes one tick unless shutdown is in progress. When the context reports Done,
        /// neither counting nor status rewriting happens.
        /// </summary>
        public void HandleReschedule(UpdateContext updateContext, CancellationToken cancellation)
        {
            if (!updateContext.Done)
            {
                // increment update attempts
                if (updateContext.StateStatus == UpdateStatus.Failed ||
                    updateContext.StateStatus == UpdateStatus.Retrying)
                {
                    // The increment only happens below the ceiling, so UpdateAttempts stops at
                    // maxUpgradeAttepts. For example, with a ceiling of 5, attempts go from 4 to 5
                    // and then stay at 5.
                    if (updateContext.UpdateAttempts < maxUpgradeAttepts)
                    {
                        logger.LogDebug("Incrementing update attempts to: {updateAttempts}", ++updateContext.UpdateAttempts);
                    }

                    // Hitting the ceiling marks both statuses Failed. Below it, both become
                    // Retrying, which overrides the Failed overall status set for the non-retry
                    // errors.
                    if (updateContext.UpdateAttempts >= maxUpgradeAttepts)
                    {
                        logger.LogWarning("Update attempts reached. Will not continue with current update.");
                        updateContext.StateStatus = UpdateStatus.Failed;
                        updateContext.OverallStatus = UpdateStatus.Failed;
                    }
                    else
                    {
                        updateContext.StateStatus = UpdateStatus.Retrying;
                        updateContext.OverallStatus = UpdateStatus.Retrying;
                    }
                }
            }

            // Three seconds between retries. Once done or out of attempts, the configured period
            // is used instead, 3600 seconds by default, which logs as 01:00:00.
            TimeSpan delay = TimeSpan.FromSeconds(updateContext.Done || updateContext.UpdateAttempts >= maxUpgradeAttepts
                                                    ? configOverride.GetValue("UpdateCheckPeriod", 3600)
                                                    : 3); // Retry short interval

            // The delay has already been chosen before this block, so ClearContext resetting
            // UpdateAttempts to zero does not shorten the scheduled tick.
            if (updateContext.UpdateAttempts >= maxUpgradeAttepts)
            {
                // If we've completed too many attempts, we will not schedule another attempt for the rest of the day
                // Wait until almost tomorrow plus a random delay time
                TimeSpan tomorrow = TimeSpan.FromSeconds(24 * 3600);
                tomorrow -= TimeSpan.FromSeconds(3600); // about 1 hour left of the day
                tomorrow += GetRandomDelay();           // wait up to an additional hour
                // 24 h minus 1 h plus a random delay of 20 to 3600 seconds gives a next attempt
                // between about 23 and 24 hours from now. The value is stored on both the context
                // and the provider.
                updateContext.NextDownloadAttempt = this.dateTimeProvider.NowOffset.Add(tomorrow);
                updateContextProvider.NextDownloadAttempt = updateContext.NextDownloadAttempt;
                // Deletes the staged package, and also tells the provider to clear its last
                // context when either a hub or an sfd version had been recorded.
                ClearContext(updateContext, true, !updateContext.UpdateVersion.IsNullOrEmpty() || !updateContext.SfdUpdateVersion.IsNullOrEmpty());
            }

            // Saved on every path, so the attempt count and statuses survive a restart even when
            // no tick is scheduled.
            updateContextProvider.Save(updateContext);

            // On shutdown no timer is subscribed, and the next evaluation happens at the next
            // startup.
            if (cancellation.IsCancellationRequested)
            {
                logger.LogInformation("Not scheduling next update due to agent shutting down. Will run evaluate upon next startup.");
            }
            else
            {
                logger.LogInformation("Scheduling next evaluate in {delay} hh:mm:ss", delay.ToString(@"hh\:mm\:ss"));
                // A one-shot subscription. Each tick schedules the next one, which keeps the cycle
                // going.
                timerTask.SubscribeAsyncFromTime(
                    VELVEREN.Win32.Agent.Entity.TimerThread.EventKey.UpdateLanvarenAgent,
                    dateTimeProvider.NowOffset.Add(delay),
                    0,
                    VELVEREN.Win32.Agent.Entity.TimerThread.Recurrence.Once,
                    () => OnUpdateTimerAsync(cancellation));
            }
        }

        /// <summary>
        /// Decides between a fresh update and resuming the persisted one, normalizes a failed step
        /// to Retrying and drops the last error, then saves. The package is never deleted here.
        /// </summary>
        public void StartOrContinue(UpdateContext updateContext)
        {
            if (updateContext.State == UpdateState.None ||
                updateContext.Done)
            {
                logger.LogInformation("Starting new update.");
                // A fresh start keeps any staged file. It clears the ForceUpdate override only
                // when the finished or empty context still held a hub or sfd version.
                ClearContext(updateContext, false, !updateContext.UpdateVersion.IsNullOrEmpty() || !updateContext.SfdUpdateVersion.IsNullOrEmpty());
                updateContext.OverallStatus = UpdateStatus.Started;
            }
            else
            {
                logger.LogInformation("Continuing existing update. overall: {overall}, state: {state}, {stateStatus}", updateContext.OverallStatus, updateContext.State, updateContext.StateStatus);
            }

            // Converting Failed to Retrying lets EvaluateStateAsync re-enter the same state rather
            // than treat it as finished.
            if (updateContext.StateStatus == UpdateStatus.Failed)
            {
                // Clear and Retry
                updateContext.StateStatus = UpdateStatus.Retrying;
                updateContext.OverallStatus = UpdateStatus.Retrying;
            }

            // The error is cleared at the start of every tick, so ErrorType on the context only
            // describes the current tick's failure.
            if (updateContext.ErrorType != UpdateError.None)
            {
                logger.LogDebug("Clearing last error");
                updateContext.ErrorType = UpdateError.None;
                updateContext.ErrorDescription = null;
            }

            // Persisted before evaluation, so a crash during the step still leaves the reset or
            // resumed status on disk.
            updateContextProvider.Save(updateContext);
        }

        /// <summary>
        /// Returns the context to Unstarted with zero attempts and no versions. It optionally
        /// deletes the staged files first, and when asked, clears the provider's last context and
        /// the ForceUpdate override.
        /// </summary>
        public void ClearContext(UpdateContext updateContext, bool deletePackage, bool updateLastContext)
        {
            logger.LogDebug("Clearing context. deletePackage: {deletePackage}, updateLastContext: {updateLastContext}", deletePackage, updateLastContext);

            if (deletePackage)
            {
                DeletePackage();
            }

            updateContext.OverallStatus = UpdateStatus.Unstarted;
            updateContext.State = UpdateState.None;
            updateContext.StateStatus = UpdateStatus.Unstarted;
            updateContext.ErrorType = UpdateError.None;
            updateContext.ErrorDescription = null;
            updateContext.UpdateAttempts = 0;
            updateContext.UpdateVersion = null;
            updateContext.SfdUpdateVersion = null;
            // The provider receives the same flag, so its last-context record and the ForceUpdate
            // override are cleared together.
            updateContextProvider.ClearContext(updateLastContext);

            if (updateLastContext)
            {
                // Clear override settings to make sure we use configured delivery on next check.
                configOverride.DeleteValue("ForceUpdate");
            }
        }

        /// <summary>
        /// Removes temp files from both folders, then the staged hub MSI. The ForceUpdate override
        /// is cleared only when that MSI actually existed.
        /// </summary>
        public void DeletePackage()
        {
            bool isUpdateFolderExists = fileSystemWrapper.IsDirectoryExists(hubUpdatesFolder);
            bool isSfdUpdateFolderExists = fileSystemWrapper.IsDirectoryExists(sfdUpdatesFolder);

            // Delete temp files
            CleanupTempFiles(isUpdateFolderExists, isSfdUpdateFolderExists);

            // The hub MSI is deleted separately because the temp-file pattern does not match its
            // exact name.
            if (fileSystemWrapper.IsFileExists(hubUpdateFilePath))
            {
                logger.LogDebug("Deleting staged update package");
                fileSystemWrapper.DeleteFile(hubUpdateFilePath, false);

                // Clear override settings to make sure we use configured delivery on next check.
                configOverride.DeleteValue("ForceUpdate");
            }
        }

        /// <summary>
        /// Deletes the staged package after a finished update, or after a staging step that failed
        /// or is retrying. In the staging case the recorded versions are also cleared, so the next
        /// staging reads them again from a fresh package.
        /// </summary>
        public void Cleanup(UpdateContext updateContext)
        {
            // Cleanup on certain failures
            bool deletePackage = false;

            if (updateContext.Done)
            {
                logger.LogDebug("Cleanup deleting staged update package.");
                deletePackage = true;
            }
            else if (updateContext.State == UpdateState.Staging &&
                     (updateContext.StateStatus == UpdateStatus.Retrying ||
                      updateContext.StateStatus == UpdateStatus.Failed))
            {
                // Clearing both versions before the files go keeps UpdateStaged from treating a
                // deleted package as still staged.
                logger.LogDebug("Cleanup detected staging failure. Deleting staged update package and version.");
                updateContext.UpdateVersion = null;
                updateContext.SfdUpdateVersion = null;
                updateContextProvider.Save(updateContext);
                deletePackage = true;
            }

            if (deletePackage)
            {
                DeletePackage();
            }
        }

        /// <summary>
        /// Picks the first state whose condition matches, runs exactly one handler and returns, so
        /// each tick advances by at most one state. No match throws Unknown.
        /// </summary>
        public async Task EvaluateStateAsync(UpdateContext updateContext)
        {
            logger.LogInformation("Evaluating update status. {overallStatus}, {currentState}, {stateStatus}."
                                    , updateContext.OverallStatus, updateContext.State, updateContext.StateStatus);

            // Guard for an exhausted context that reached evaluation. The existing error type is
            // kept, or Execution is used when there is none.
            if (updateContext.UpdateAttempts >= this.maxUpgradeAttepts)
            {
                throw new UpdateContextException(
                    updateContext.ErrorType != UpdateError.None ? updateContext.ErrorType : UpdateError.Execution,
                    "Update attempts reached. Will not continue. Should not get here.");
            }

            // Read on every evaluation, so switching sfd delivery on or off takes effect at the
            // next tick.
            bool isSfdDeliveryViaHubEnabled = await sfdUtility.IsSfdDeliveryViaHubEnabledAsync().ConfigureAwait(false);

            // Checked first. An empty context, or one matching Initializing after Completing, goes
            // to initialization.
            if (updateContext.State == UpdateState.None ||
                updateContext.CanStartOrContinue(UpdateState.Initializing, UpdateState.Completing))
            {
                HandleReadyState(updateContext, isSfdDeliveryViaHubEnabled);
                return;
            }

            // Staging is chosen when the context matches Staging after Initializing. Sfd delivery
            // decides which staging variant runs.
            if (updateContext.CanStartOrContinue(UpdateState.Staging, UpdateState.Initializing))
            {
                if (isSfdDeliveryViaHubEnabled)
                {
                    await HandleStagingForHubAndSfdAsync(updateContext).ConfigureAwait(false);
                }
                else
                {
                    await HandleStagingAsync(updateContext).ConfigureAwait(false);
                }

                return;
            }

            // Execution is delegated entirely to the updater handlers, which receive the context.
            if (updateContext.CanStartOrContinue(UpdateState.Executing, UpdateState.Staging))
            {
                await updaterRunner.HandleExecutionAsync(updateContext).ConfigureAwait(false);
                return;
            }

            if (updateContext.CanStartOrContinue(UpdateState.Completing, UpdateState.Executing))
            {
                await HandleCompletingAsync(updateContext, isSfdDeliveryViaHubEnabled).ConfigureAwait(false);
                return;
            }

            // Reached when no branch matches. Unknown falls into the handler's failing branch,
            // which counts an attempt.
            throw new UpdateContextException(UpdateError.Unknown, $"Unhandled state: {updateContext.State}, status: {updateContext.StateStatus}");
        }

        public void HandleReadyState(UpdateContext updateContext, bool isSfdDeliveryViaHubEnabled)
        {
            // Enters the Initializing state through the context extension before any folders are
            // created.
            UpdateContextExtensions.StartOrContinue(updateContextProvider, updateContext, UpdateState.Initializing);

            // Prepare folders
            fileSystemWrapper.CreateDirectory(hubUpdatesFolder);

            // Create sfd folder as well.
            if (isSfdDeliveryViaHubEnabled)
            {
                logger.LogInformation("Creating updates folder for sfd package.");
                fileSystemWrapper.CreateDirectory(sfdUpdatesFolder);
            }

            logger.LogInformation("Completing state. Update initialized.");
            // Only the step is marked Completed here. The overall status is left unchanged.
            updateContext.StateStatus = UpdateStatus.Completed;
        }

        /// <summary>
        /// Tries a local package first and a remote one only if nothing is staged yet, verifying
        /// whichever is found. The step completes only when a version and the hub MSI are both
        /// present.
        /// </summary>
        public async Task HandleStagingAsync(UpdateContext updateContext)
        {
            UpdateContextExtensions.StartOrContinue(updateContextProvider, updateContext, UpdateState.Staging);

            // A package already staged on an earlier tick skips both checks and goes straight to
            // completion.
            if (!UpdateStaged(updateContext))
            {
                await updaterRunner.CheckForLocalUpdateAsync(updateContext).ConfigureAwait(false);
                ProcessStagedUpdate(updateContext, "Local");
            }

            // The remote check runs only when the local check staged nothing, or staged a file
            // whose version could not be set.
            if (!UpdateStaged(updateContext))
            {
                await updaterRunner.CheckForRemoteUpdateAsync(updateContext).ConfigureAwait(false);
                ProcessStagedUpdate(updateContext, "Remote");
            }

            // When neither source stages a package, StateStatus is not set to Completed here.
            if (UpdateStaged(updateContext))
            {
                logger.LogDebug("Completing state. Update staged.");
                updateContext.StateStatus = UpdateStatus.Completed;
            }
        }

        /// <summary>
        /// Same local-then-remote order as HandleStagingAsync. Staging counts as done when either
        /// the hub package or the sfd package is staged with its version.
        /// </summary>
        public async Task HandleStagingForHubAndSfdAsync(UpdateContext updateContext)
        {
            UpdateContextExtensions.StartOrContinue(updateContextProvider, updateContext, UpdateState.Staging);

            // Skipped as soon as either package is staged, so one staged package is enough to
            // bypass both checks.
            if (!UpdateStagedForHubAndSfd(updateContext))
            {
                await updaterRunner.CheckForLocalUpdateAsync(updateContext).ConfigureAwait(false);
                await ProcessStagedUpdateForHubAndSfdAsync(updateContext, "Local").ConfigureAwait(false);
            }

            if (!UpdateStagedForHubAndSfd(updateContext))
            {
                await updaterRunner.CheckForRemoteUpdateAsync(updateContext).ConfigureAwait(false);
                await ProcessStagedUpdateForHubAndSfdAsync(updateContext, "Remote").ConfigureAwait(false);
            }

            // An sfd-only package is enough to complete staging.
            if (UpdateStagedForHubAndSfd(updateContext))
            {
                logger.LogDebug("Completing state for hub and sfd. Update staged.");
                updateContext.StateStatus = UpdateStatus.Completed;
            }
        }

        /// <summary>
        /// Reads the version from the staged hub MSI if none is recorded, then verifies it against
        /// the running version. A missing file just returns and leaves staging unfinished.
        /// </summary>
        public void ProcessStagedUpdate(UpdateContext updateContext, string updateType)
        {
            if (!fileSystemWrapper.IsFileExists(hubUpdateFilePath))
            {
                logger.LogDebug("No update file staged.");
                return;
            }

            logger.LogDebug("Update file is staged.");

            // An already recorded version is reused instead of being read again from the MSI.
            if (updateContext.UpdateVersion.IsNullOrEmpty())
            {
                UpdatePackageVersion(updateContext, VELVEREN.Win32.Agent.Entity.SystemAppsUpgrade.SystemApplicationName.EvviNoAgent);
            }

            // Verification throws InvalidVersion for a package that is not newer, unless
            // ForceUpdate is set. That marks staging as failed, and Cleanup then deletes the
            // package.
            if (!updateContext.UpdateVersion.IsNullOrEmpty())
            {
                VerifyUpdateVersion(updateContext);
                logger.LogInformation("{updateType} upate found and verified.", updateType);
            }
            else
            {
                logger.LogInformation("No {updateType} update found.", updateType.ToLower());
            }
        }

        /// <summary>
        /// Works like ProcessStagedUpdate for both packages. Each version is read only when its
        /// file is present and no version is recorded, and one combined check verifies them.
        /// </summary>
        public async Task ProcessStagedUpdateForHubAndSfdAsync(UpdateContext updateContext, string updateType)
        {
            bool isHubUpdateFileStaged = fileSystemWrapper.IsFileExists(hubUpdateFilePath);
            bool isSfdUpdateFileStatged = fileSystemWrapper.IsFileExists(sfdUpdateFilePath);

            // Returns quietly when neither file exists, leaving staging incomplete so the remote
            // check or a later tick can try again.
            if (!isHubUpdateFileStaged && !isSfdUpdateFileStatged)
            {
                logger.LogDebug("No update file staged.");
                return;
            }

            logger.LogDebug("Update file is staged for hub: {ishubUpdateFileStaged}, for sfd: {isSfdUpdateFileStatged}",
                        isHubUpdateFileStaged,
                        isSfdUpdateFileStatged);

            // The two reads are independent, so a tick may record only the hub version or only the
            // sfd version.
            if (isHubUpdateFileStaged && updateContext.UpdateVersion.IsNullOrEmpty())
            {
                UpdatePackageVersion(updateContext, VELVEREN.Win32.Agent.Entity.SystemAppsUpgrade.SystemApplicationName.EvviNoAgent);
            }

            if (isSfdUpdateFileStatged && updateContext.SfdUpdateVersion.IsNullOrEmpty())
            {
                UpdatePackageVersion(updateContext, VELVEREN.Win32.Agent.Entity.SystemAppsUpgrade.SystemApplicationName.EvviNoSfdAgent);
            }

            // Verification runs when at least one version is known. It then passes if either
            // package is newer than what is installed.
            if (!updateContext.UpdateVersion.IsNullOrEmpty() || !updateContext.SfdUpdateVersion.IsNullOrEmpty())
            {
                await VerifyUpdateVersionForHubAndSfdAsync(updateContext).ConfigureAwait(false);
                logger.LogInformation("{updateType} upate found and verified.", updateType);
            }
            else
            {
                logger.LogInformation("No {updateType} update found.", updateType.ToLower());
            }
        }

        /// <summary>
        /// Confirms that the installed versions reached the staged ones, refreshes the reported
        /// version, then marks both step and overall status Completed.
        /// </summary>
        public async Task HandleCompletingAsync(UpdateContext updateContext, bool sfdDeliveryViaHubEnabled)
        {
            UpdateContextExtensions.StartOrContinue(updateContextProvider, updateContext, UpdateState.Completing);

            // Verification errors are logged inside both verify methods and rethrown, so the state
            // is marked Completed below only when the installed versions are current.
            if (sfdDeliveryViaHubEnabled)
            {
                await VerifyUpdatedForHubAndSfdAsync(updateContext).ConfigureAwait(false);
            }
            else
            {
                VerifyUpdated(updateContext);
            }

            logger.LogDebug("Completing state. Update verified.");

            // Update LastReportedHubVersion after successful update
            if (string.IsNullOrEmpty(updateContext.LastReportedHubVersion) ||
                !updateContext.LastReportedHubVersion.Equals(agentVersion, StringComparison.OrdinalIgnoreCase))
            {
                logger.LogInformation(
                    "Auto-upgrade completed. Updating LastReportedHubVersion from {OldVersion} to {NewVersion}",
                    updateContext.LastReportedHubVersion ?? "none",
                    agentVersion);

                // Changed only when it still differs. The version check at the next tick's start
                // then sees a match and skips notifying.
                updateContext.LastReportedHubVersion = agentVersion;
            }

            // Reached only when verification did not throw. A failed check leaves the step for the
            // exception handler to mark.
            updateContext.StateStatus = UpdateStatus.Completed;
            updateContext.OverallStatus = UpdateStatus.Completed;
        }

        /// <summary>
        /// Compares the running agent version with the recorded update version after execution. It
        /// throws Execution when the recorded version is missing or the running one is lower. Every
        /// failure is logged and rethrown.
        /// </summary>
        public void VerifyUpdated(UpdateContext updateContext)
        {
            logger.LogInformation("Checking for completed update.");
            try
            {
                logger.LogInformation("Current version: {currentVersion}, Update version: {updateVersion}, Attempts: {updateAttempts}",
                                            agentVersion, updateContext.UpdateVersion, updateContext.UpdateAttempts);

                // A missing version after execution throws Execution, which is counted as a
                // retryable attempt.
                if (updateContext.UpdateVersion.IsNullOrEmpty())
                {
                    throw new UpdateContextException(UpdateError.Execution, "Update context in bad state. UpdateVersion missing");
                }

                // new Version throws FormatException on a malformed string, which the catch below
                // also logs and rethrows.
                var updateVersion = new Version(updateContext.UpdateVersion);
                var currentVersion = new Version(agentVersion);

                // Only a lower running version fails. For example, expecting 2.4.0 and finding
                // 2.3.9 throws, while finding 2.4.0 or 2.5.0 passes.
                if (currentVersion < updateVersion)
                {
                    logger.LogInformation("Current agent version is not correct. Expecting: {updateVersion}: Found: {agentVersion}", updateVersion, currentVersion);
                    throw new UpdateContextException(UpdateError.Execution, "Update failed. Will retry if there are remaining attempts.");
                }

                // Update complete
                logger.LogInformation("Update is verified.");
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Problem checking for completed update. Cleaning state.");
                throw;
            }
        }

        /// <summary>
        /// Each recorded version is checked on its own: the hub against the running agent, the sfd
        /// against the installed sfd version. A version that was not recorded is not checked. At
        /// least one version must be recorded.
        /// </summary>
        public async Task VerifyUpdatedForHubAndSfdAsync(UpdateContext updateContext)
        {
            logger.LogInformation("Checking for completed update.");
            try
            {
                logger.LogInformation("Current version: {currentVersion}, Update version: {updateVersion}, Attempts: {updateAttempts}",
                                            agentVersion, updateContext.UpdateVersion, updateContext.UpdateAttempts);

                // Fails only when both versions are missing, because either package alone is a
                // valid update.
                if (updateContext.UpdateVersion.IsNullOrEmpty() && updateContext.SfdUpdateVersion.IsNullOrEmpty())
                {
                    throw new UpdateContextException(UpdateError.Execution, "Update context in bad state for both hub and sfd. UpdateVersion missing");
                }

                // Hub check runs first. A lower running hub version throws before the sfd version
                // is fetched.
                if (!updateContext.UpdateVersion.IsNullOrEmpty())
                {
                    var updateHubVersion = new Version(updateContext.UpdateVersion);
                    var currentVersion = new Version(agentVersion);
                    if (currentVersion < updateHubVersion)
                    {
                        logger.LogInformation("Current agent version is not correct. Expecting: {updateVersion}: Found: {agentVersion}", updateHubVersion, currentVersion);
                        throw new UpdateContextException(UpdateError.Execution, "Update failed for hub. Will retry if there are remaining attempts.");
                    }
                }

                // The installed sfd version is looked up only when an sfd update version was
                // recorded.
                if (!updateContext.SfdUpdateVersion.IsNullOrEmpty())
                {
                    var updateSfdVersion = new Version(updateContext.SfdUpdateVersion);
                    Version currentInstalledSfdVersion = await sfdUtility.GetInstalledSfdVersionAsync().ConfigureAwait(false);

                    // For example, expecting 1.5.0 and finding 1.5.0 passes, while finding 1.4.2
                    // throws Execution.
                    if (currentInstalledSfdVersion < updateSfdVersion)
                    {
                        logger.LogInformation("Current sfd version is not correct. Expecting: {updateVersion}: Found: {currentInstalledSfdVersion}", updateSfdVersion, currentInstalledSfdVersion);
                        throw new UpdateContextException(UpdateError.Execution, "Update failed for sfd. Will retry if there are remaining attempts.");
                    }
                }

                // Update complete
                logger.LogInformation("Update is verified for both hub and sfd.");
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Problem checking for completed update. Cleaning state.");
                throw;
            }
        }

        /// <summary>
        /// Accepts a staged hub package only if its version is strictly greater than the running
        /// agent version, unless the ForceUpdate override is set. It throws Unknown when no version
        /// is recorded.
        /// </summary>
        public void VerifyUpdateVersion(UpdateContext updateContext)
        {
            logger.LogDebug("Update file exists at: {updatePath}", hubUpdateFilePath);
            logger.LogDebug("Verifying. Current version={agentVersion}, Update version={updateVersion}", agentVersion, updateContext.UpdateVersion);

            if (updateContext.UpdateVersion.IsNullOrEmpty())
            {
                throw new UpdateContextException(UpdateError.Unknown, "Package version not set.");
            }

            var updateVersion = new Version(updateContext.UpdateVersion);
            var currentVersion = new Version(agentVersion);

            // Equal counts as not needed. For example, staged 2.3.0 against running 2.3.0 throws
            // InvalidVersion unless forced.
            if (updateVersion <= currentVersion)
            {
                // The ForceUpdate override lets an equal or older package through. ClearContext
                // and DeletePackage remove the override again.
                if (configOverride.GetValue("ForceUpdate", false))
                {
                    logger.LogDebug("Updated not needed, but ForceUpdate set.");
                }
                else
                {
                    throw new UpdateContextException(UpdateError.InvalidVersion, "Package version is not greater than the current version.");
                }
            }
            else
            {
                logger.LogDebug("Updated needed. Version greater.");
            }
        }

        /// <summary>
        /// Staging passes if either recorded package is newer than what is installed, or if
        /// ForceUpdate is set. It throws when neither version is recorded.
        /// </summary>
        public async Task VerifyUpdateVersionForHubAndSfdAsync(UpdateContext updateContext)
        {
            var installedHubVersion = new Version(agentVersion);
            // The null check short-circuits before parsing, so a missing hub version simply means
            // no hub update is required.
            bool isHubUpdateRequired = !updateContext.UpdateVersion.IsNullOrEmpty() && new Version(updateContext.UpdateVersion) > installedHubVersion;

            Version currentInstalledSfdVersion = await sfdUtility.GetInstalledSfdVersionAsync().ConfigureAwait(false);
            // The installed sfd version is fetched even when no sfd version is recorded, because
            // both flags are computed before the checks below.
            bool isSfdUpdateRequired = !updateContext.SfdUpdateVersion.IsNullOrEmpty() && new Version(updateContext.SfdUpdateVersion) > currentInstalledSfdVersion;

            logger.LogDebug("Verifying agent versions. Hub Current version={agentVersion}, Hub Update version={updateVersion}, Sfd current version={sfdVersion}, Sfd Update version={sfdUpdateVersion}"
                        , agentVersion, updateContext.UpdateVersion, currentInstalledSfdVersion, updateContext.SfdUpdateVersion);

            // Checked after the flags are computed, which works because both flag expressions
            // already skip parsing a missing version.
            if (updateContext.UpdateVersion.IsNullOrEmpty() && updateContext.SfdUpdateVersion.IsNullOrEmpty())
            {
                throw new UpdateContextException(UpdateError.Unknown, "Package version not set for both Hub agent and Sfd agent.");
            }

            // For example, hub 2.3.0 against running 2.3.0 and sfd 1.5.0 against installed 1.4.0
            // passes, since the sfd update alone is required.
            if (!isHubUpdateRequired && !isSfdUpdateRequired)
            {
                if (configOverride.GetValue("ForceUpdate", false))
                {
                    logger.LogDebug("Update not needed, but ForceUpdate set.");
                }
                else
                {
                    throw new UpdateContextException(UpdateError.InvalidVersion, "Package version is not greater than the current version for both Hub and Sfd.");
                }
            }
            else
            {
                logger.LogDebug("Update needed. Hub Agent Update needed: {hubUpdateRequired}, Sfd Agent Update needed: {sfdUpdateRequired}.", isHubUpdateRequired, isSfdUpdateRequired);
            }
        }

        /// <summary>
        /// Collects partial hub MSI files and every file listed in the sfd folder, then deletes
        /// them in one call. Any exception is logged as a warning, so DeletePackage always goes on
        /// to the staged MSI.
        /// </summary>
        private void CleanupTempFiles(bool hubUpdateFolderExists, bool sfdUpdateFolderExists)
        {
            try
            {
                List<string> tempFilesToDelete = new List<string>();

                // Add hub temp files
                if (hubUpdateFolderExists)
                {
                    // The pattern matches partial files named after the MSI, such as
                    // "LanvarenAgent.msi.tmp". The staged MSI itself does not match and is deleted
                    // separately.
                    var hubTempFiles = fileSystemWrapper.EnumerateFiles(hubUpdatesFolder, "LanvarenAgent.msi.*");
                    if (hubTempFiles != null && hubTempFiles.Any())
                    {
                        tempFilesToDelete.AddRange(hubTempFiles);
                    }
                }

                // Add sfd temp files
                if (sfdUpdateFolderExists)
                {
                    // The sfd folder pattern lists every file, not only temp names, so everything
                    // the wrapper returns from that folder is removed.
                    var sfdTempFiles = fileSystemWrapper.EnumerateFiles(sfdUpdatesFolder, "*");
                    if (sfdTempFiles != null && sfdTempFiles.Any())
                    {
                        tempFilesToDelete.AddRange(sfdTempFiles);
                    }
                }

                // Delete all collected temp files
                if (tempFilesToDelete.Any())
                {
                    fileSystemWrapper.DeleteFiles(tempFilesToDelete);
                }

                // Logged on every run, including a count of zero when nothing matched.
                logger.LogInformation("{tempFiles} temp files deleted from Update folder", tempFilesToDelete.Count());
            }
            catch (Exception ex)
            {
                logger.LogWarning(ex, "Failed to delete temp file(s) from Update folder. Continuing normal cleanup.");
            }
        }

        /// <summary>
        /// Returns the configured random delay, or a random 20 to 3600 seconds, or a fixed hour if
        /// that fails.
        /// </summary>
        private TimeSpan GetRandomDelay()
        {
            try
            {
                // -1 is the sentinel for no override, so any other configured value, including 0,
                // is used as is.
                int seconds = configOverride.GetValue("UpdateRandomDelay", -1);
                if (seconds == -1)
                {
                    // The range bounds are passed as written, and how inclusive they are is up to
                    // the helper.
                    seconds = helper.GenerateRandomNumber(20, 3600);
                }

                return TimeSpan.FromSeconds(seconds);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception determining random delay. Using fixed 1 hour delay.");
            }

            // Reached only through the catch block, so a failed override or random draw still adds
            // one hour.
            return TimeSpan.FromSeconds(3600);
        }

        /// <summary>
        /// Records the exception's error type and message on the context and sets the statuses.
        /// HandleReschedule later rewrites both statuses from the attempt count unless the context
        /// reports Done.
        /// </summary>
        private void HandlerUpdateContextException(UpdateContextException ex, UpdateContext updateContext)
        {
            if (ex.InnerException != null)
            {
                logger.LogWarning(ex.InnerException, "{errorType} - {message}", ex.ErrorType, ex.Message);
            }
            else
            {
                logger.LogInformation("{errorType} - {message}", ex.ErrorType, ex.Message);
            }

            // An exception carrying None keeps the context's existing error type, and that
            // existing type then drives the switch below.
            if (ex.ErrorType != UpdateError.None)
            {
                updateContext.ErrorType = ex.ErrorType;
                updateContext.ErrorDescription = ex.Message;
            }

            // The switch reads the context's error type rather than the exception's, so the check
            // above decides which branch runs.
            switch (updateContext.ErrorType)
            {
                // Network, download, execution and retrieval errors set overall Retrying. A failed
                // step then makes HandleReschedule count the attempt and retry after three
                // seconds.
                case UpdateError.NetworkUnavilable:
                case UpdateError.DownloadError:
                case UpdateError.Execution:
                case UpdateError.UpdateRetrievalError:
                    // Retry immediately
                    logger.LogInformation("Setting status to Retrying.");
                    updateContext.OverallStatus = UpdateStatus.Retrying;
                    updateContext.StateStatus = UpdateStatus.Failed;
                    break;
                case UpdateError.DeferUpdate:
                case UpdateError.Unknown:
                case UpdateError.NoUpdateAvailable:
                case UpdateError.PreconditionFailure:
                case UpdateError.Setup:
                // Every type not listed, including default, fails both statuses. HandleReschedule
                // still counts an attempt and schedules a retry while attempts remain.
                default:
                    // Max attempts later
                    logger.LogInformation("Failing current update. Will try again later.");
                    updateContext.OverallStatus = UpdateStatus.Failed;
                    updateContext.StateStatus = UpdateStatus.Failed;
                    break;
                // Shutdown changes no status, so the interrupted step is not counted as an attempt
                // and resumes at the next start.
                case UpdateError.Shutdown:
                    break;
            }
        }

        /// <summary>
        /// Staged means both a recorded version and the MSI on disk. A file without a version, or a
        /// version without a file, is not staged.
        /// </summary>
        private bool UpdateStaged(UpdateContext updateContext)
        {
            return !updateContext.UpdateVersion.IsNullOrEmpty() && fileSystemWrapper.IsFileExists(hubUpdateFilePath);
        }

        private bool UpdateStagedForHubAndSfd(UpdateContext updateContext)
        {
            // && binds tighter than ||, so either the hub pair or the sfd pair satisfies the
            // check.
            return !updateContext.UpdateVersion.IsNullOrEmpty() && fileSystemWrapper.IsFileExists(hubUpdateFilePath)
                    || !updateContext.SfdUpdateVersion.IsNullOrEmpty() && fileSystemWrapper.IsFileExists(sfdUpdateFilePath);
        }

        /// <summary>
        /// Reads the MSI product version of the chosen package into its matching context field.
        /// Failures other than its own are wrapped as InvalidVersion.
        /// </summary>
        private void UpdatePackageVersion(UpdateContext updateContext, VELVEREN.Win32.Agent.Entity.SystemAppsUpgrade.SystemApplicationName appName)
        {
            try
            {
                switch (appName)
                {
                    case VELVEREN.Win32.Agent.Entity.SystemAppsUpgrade.SystemApplicationName.EvviNoAgent:
                        logger.LogDebug("Checking package version for hub agent staged update: {packageFile}", hubUpdateFilePath);
                        // The MSI's product version becomes the recorded update version, and
                        // VerifyUpdateVersion later parses it with Version.
                        updateContext.UpdateVersion = msiUtility.GetMsiProductVersion(hubUpdateFilePath);
                        logger.LogDebug("Package update version for hub agent: {updateVersion}", updateContext.UpdateVersion);
                        break;
                    case VELVEREN.Win32.Agent.Entity.SystemAppsUpgrade.SystemApplicationName.EvviNoSfdAgent:
                        logger.LogDebug("Checking package version for sfd staged update: {packageFile}", sfdUpdateFilePath);
                        updateContext.SfdUpdateVersion = msiUtility.GetMsiProductVersion(sfdUpdateFilePath);
                        logger.LogDebug("Package update version for sfd: {updateVersion}", updateContext.SfdUpdateVersion);
                        break;
                    default:
                        // Any other app name throws Unknown. This exception passes unchanged
                        // through the first catch below.
                        throw new UpdateContextException(UpdateError.Unknown, "Unknown system app name for update.");
                }
            }
            catch (UpdateContextException)
            {
                // Rethrown unchanged so its error type is not replaced by InvalidVersion.
                throw;
            }
            catch (Exception ex)
            {
                // Wrapped as InvalidVersion with the original exception kept as inner. The handler
                // therefore logs it at warning level and fails the step.
                throw new UpdateContextException(UpdateError.InvalidVersion, "Failed determine version of package.", ex);
            }
        }
    }
}
