/*
 * Drives the baseline policy sync for this device along two paths. The legacy path guards each run
 * with a single persisted concurrency record, serialized by a process-wide semaphore, and then
 * passes a request through a chain of handlers. The DSM path takes a named lock from the policy
 * conflict resolver, compares the desired resources with the device state segment and installs
 * through the resolver. Both paths promote baselines that were waiting on a reboot or a sign-in to
 * confirmed once the boot or logon time is later than their last apply time. Status rows are read
 * and written through the status provider, and changes are reported either as a status payload or
 * as V2 samples.
 */
using VELVEREN.Win32.BaselineGPO.ConflictResolution;
using VELVEREN.Win32.BaselineGPO.Handlers;
using VELVEREN.Win32.BaselineGPO.Interface;
using VELVEREN.Win32.BaselineGPO.Model;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.DI;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.OverrideConfig;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using Core.Model;
using Core.Model.Baseline;
using Core.Provider;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Common;
using EvviNo.Hub.Common.Extensions;
using CommonConstants = EvviNo.Hub.Common.Constants;
using IProcessCancellationProvider = EvviNo.Hub.Common.IProcessCancellationProvider;

namespace VELVEREN.Win32.BaselineGPO
{
    /// <summary>
    /// Keeps no per-run state in fields. Each public entry point reads its feature flags again, and
    /// runs are coordinated through the static semaphore, the stored concurrency record and the
    /// resolver lock.
    /// </summary>
    public class BaselineClient : IBaselineClient
    {
        /// <summary>
        /// Lock context name passed to every resolver WaitForLockAsync and ReleaseLock call here,
        /// so all baseline entry points in this class contend for the same named lock.
        /// </summary>
        private const string BaselineSemaphoreContext = "Baselines";
        /// <summary>
        /// Property key looked up in each desired resource's Properties to find the creation time
        /// that is copied into status rows lacking CreatedOn.
        /// </summary>
        private const string ResourceCreatedAt = "resource_created_at";
        private readonly IBaselineHelper baselineHelper;
        private readonly IBaselineStatusProvider baselineStatusProvider;
        private readonly IBaselineConcurrencyStatusProvider baselineConcurrencyStatusProvider;
        private readonly IHelper helper;
        private readonly IProcessHelper processHelper;
        private readonly IOverrideConfig overrideConfig;
        private readonly IProcessCancellationProvider processCancellationProvider;
        private readonly ILogger<BaselineClient> logger;
        private readonly IBaselineSampleV2Reporter baselineSampleV2Reporter;
        /// <summary>
        /// Static, so every instance in the process shares it. With a count of 1 it lets only one
        /// concurrency check read and write the stored record at a time.
        /// </summary>
        private static SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1, 1);
        private readonly IPolicyConflictResolver policyConflictResolver;
        private readonly IBaselinePayloadHelper baselinePayloadHelper;
        #region #Ctor

        public BaselineClient(
            IHelper helper,
            IProcessHelper processHelper,
            IBaselineStatusProvider baselineStatusProvider,
            IBaselineHelper baselineHelper,
            IBaselineConcurrencyStatusProvider baselineConcurrencyStatusProvider,
            IBaselineSampleV2Reporter baselineSampleV2Reporter,
            IOverrideConfig overrideConfig,
            IProcessCancellationProvider processCancellationProvider,
            IPolicyConflictResolver policyConflictResolver,
            IBaselinePayloadHelper baselinePayloadHelper,
            ILogger<BaselineClient> logger
            )
        {
            this.helper = helper;
            this.processHelper = processHelper;
            this.baselineStatusProvider = baselineStatusProvider;
            this.baselineHelper = baselineHelper;
            this.baselineConcurrencyStatusProvider = baselineConcurrencyStatusProvider;
            this.baselineSampleV2Reporter = baselineSampleV2Reporter;
            this.overrideConfig = overrideConfig;
            this.processCancellationProvider = processCancellationProvider;
            this.policyConflictResolver = policyConflictResolver;
            this.baselinePayloadHelper = baselinePayloadHelper;
            this.logger = logger;
        }

        #endregion

        /// <summary>
        /// Each access resolves a fresh service from the global provider rather than caching one.
        /// ProcessHandlersAsync therefore reads each property once into a local before linking the
        /// chain. The properties are virtual, so a derived class can supply other handlers.
        /// </summary>
        public virtual BaselineHandler BaselinePayloadHandler => VELVEREN.Win32.Utilities.DI.ServiceProviderHandle.ServiceProvider.GetService<BaselinePayloadHandler>();

        public virtual BaselineHandler LGPOHandler => VELVEREN.Win32.Utilities.DI.ServiceProviderHandle.ServiceProvider.GetService<LgpoHandler>();

        public virtual BaselineHandler NonLGPOHandler => VELVEREN.Win32.Utilities.DI.ServiceProviderHandle.ServiceProvider.GetService<NonLgpoHandler>();

        public virtual BaselineHandler NotificationHandler => VELVEREN.Win32.Utilities.DI.ServiceProviderHandle.ServiceProvider.GetService<NotificationHandler>();

        /// <summary>
        /// Entry point without a process name. It exits quietly when no server name is configured
        /// or cancellation is already requested, and otherwise runs the full overload with the
        /// current process name.
        /// </summary>
        public async Task ProcessHandlersAsync(bool reapply = false)
        {
            if (string.IsNullOrWhiteSpace(helper.GetServerName()))
            {
                logger.LogDebug("Cannot retrieve server name.");
                return;
            }

            if (processCancellationProvider.Cancellation.IsCancellationRequested)
            {
                logger.LogInformation("Cancellation has been requested.");
                return;
            }

            logger.LogInformation("Started Syncing up the Baseline");
            // The process name can be null if no current process is returned.
            // PrioritizeProcessAsync only lets the exact names "AWProcessCommands" and
            // "TaskScheduler" wait on a busy record, so any other name, null included, is refused
            // while another run is in progress and not yet stale.
            var processName = processHelper.GetCurrentProcess()?.ProcessName;
            await ProcessHandlersAsync(processName, reapply).ConfigureAwait(false);
        }

        /// <summary>
        /// Legacy sync path. It runs only when DSM delivery is not supported, registers the run in
        /// the concurrency record, optionally takes the resolver lock, promotes pending baselines,
        /// and then sends the request through the handler chain. The record is set to Completed
        /// only after the try block ends or throws. The early returns inside it skip that final
        /// update.
        /// </summary>
        public async Task ProcessHandlersAsync(string processName, bool reapply = false, bool forceReapply = false, bool onlyApplyUserSession = false)
        {
            // When DSM delivery is supported, ProcessBaselinesIfDeliveredViaDsmAsync and
            // ProcessExistingBaselinesAsync handle the work instead, so this path does nothing.
            if (await baselineHelper.IsBaselineDeliveryViaDsmSupported().ConfigureAwait(false))
            {
                logger.LogError("Skipping legacy handlers, baselines via DSM is supported. ProcessName: {ProcessName}, ReApply: {ReApply}, ForceReApply: {ForceReApply}, OnlyApplyUserSession: {OnlyApplyUserSession}", processName, reapply, forceReapply, onlyApplyUserSession);
                return;
            }

            // Either flag makes the run ApplyAlways. For example, reapply=false with
            // forceReapply=true still yields ApplyAlways. The type is stored with the concurrency
            // record.
            ProcessType processType = reapply || forceReapply ? ProcessType.ApplyAlways : ProcessType.ApplyOnce;
            logger.LogInformation("Starting Baseline sync with the following trigger details. ProcessName: {ProcessName}, ReApply: {ReApply}, ForceReApply: {ForceReApply}", processName, reapply, forceReapply);
            int baselineThreadId = 0;
            var lockAcquired = false;
            // Read once, outside the try block, so the finally block decides whether to release
            // using the same value that decided whether to lock.
            var isBaselineProfileCoexistenceFFEnabled = await baselineHelper.IsBaselineProfileCoexistenceFeatureEnabledAsync().ConfigureAwait(false);
            try
            {
                // May wait up to about 120 seconds while holding the static semaphore if another
                // allowed process owns the record. A false result means this run must not proceed,
                // and the record is left as it was.
                var performConcurrencyCheckSucceeded = await PerformConcurrencyCheckAsync(processName, reapply, processType, forceReapply).ConfigureAwait(false);
                if (!performConcurrencyCheckSucceeded)
                {
                    return;
                }

                // The cast requires the resolved service to be a BaselinePayloadHandler, because
                // SetNonLgpoSuccessor is only called on that type.
                var baselinePayloadHandler = (BaselinePayloadHandler)BaselinePayloadHandler;
                var lgpoHandler = LGPOHandler;
                var notificationHandler = NotificationHandler;
                var nonLgpoHandler = NonLGPOHandler;
                var activeUserSession = await
                        baselineHelper.IsActiveUserSessionAsync().ConfigureAwait(false);
                // A sign-in-only run has nothing to do without an active user session, so it stops
                // before taking the resolver lock.
                if (onlyApplyUserSession && !activeUserSession)
                {
                    logger.LogError("Attempting to apply only missing user session baselines with no active user session");
                    return;
                }

                // The lock is taken only after the concurrency check, so a refused run never waits
                // on the resolver.
                if (isBaselineProfileCoexistenceFFEnabled)
                {
                    // The thread id is stored before the await. The same value then reaches
                    // ReleaseLock even if the continuation resumes on another thread after
                    // ConfigureAwait(false).
                    baselineThreadId = Environment.CurrentManagedThreadId;
                    await policyConflictResolver.WaitForLockAsync(processCancellationProvider.Cancellation, baselineThreadId, BaselineSemaphoreContext).ConfigureAwait(false);
                    lockAcquired = true;
                }

                logger.LogInformation(
                    "Processing Baseline Session. Reapply: {Reapply}, ForceReapply: {ForceReapply}, ActiveUserSession {ActiveUserSession}, OnlyApplyUserSession: {OnlyApplyUserSession}", reapply, forceReapply, activeUserSession, onlyApplyUserSession);
                // The same flag goes into the request configuration and into the pending update
                // call. In that call it chooses between sending V2 samples and sending a status
                // payload.
                var noUserBaselineFlag =
                    await baselineHelper.CanApplyBaselinesWithNoUserSessionAsync().ConfigureAwait(false);

                BaselineConfiguration baselineConfiguration = new BaselineConfiguration(reapply, forceReapply, activeUserSession, onlyApplyUserSession, noUserBaselineFlag);

                // Only a normal (non-reapply) run first promotes pending reboot or logout
                // baselines. The sample source records whether the run came from the sign-in poll
                // (onlyApplyUserSession) or from the regular poll.
                if (!reapply && !forceReapply)
                {
                    var baselineSampleSource = onlyApplyUserSession
                        ? CommonConstants.BaselineSampleSource.SignInMissingPoll
                        : CommonConstants.BaselineSampleSource.CruiseControl;
                    logger.LogDebug("Before continuing with baselines, update pending reboot or pending logout baselines.");
                    await UpdatePendingRebootAndLogoutBaselinesAsync(true, true, noUserBaselineFlag, baselineSampleSource.ToString()).ConfigureAwait(false);
                }

                // Set up the chain of responsibility
                baselinePayloadHandler.SetSuccessor(lgpoHandler);
                // Two routes through the chain. The payload handler forwards LGPO work to the LGPO
                // handler and other work to the non-LGPO handler, and both routes end at the
                // notification handler. The successors must be set before HandleRequestAsync is
                // called.
                lgpoHandler.SetSuccessor(notificationHandler);
                baselinePayloadHandler.SetNonLgpoSuccessor(nonLgpoHandler);
                nonLgpoHandler.SetSuccessor(notificationHandler);
                // Start processing the request
                var baselineRequest = new BaselineRequest()
                {
                    Configuration = baselineConfiguration
                };
                await baselinePayloadHandler.HandleRequestAsync(baselineRequest).ConfigureAwait(false);
                logger.LogInformation("Baseline processing is over.");
            }
            catch (Exception ex)
            {
                // Any failure in the chain, in the lock wait or in the concurrency check is logged
                // here and not rethrown, so the finally block and the Completed update below still
                // run.
                logger.LogError(ex, "Failed to apply the Baselines.");
            }
            finally
            {
                // ReleaseLock receives lockAcquired, so a wait that threw or was cancelled before
                // the lock was granted is reported as not held.
                if (isBaselineProfileCoexistenceFFEnabled)
                {
                    policyConflictResolver.ReleaseLock(lockAcquired, baselineThreadId, BaselineSemaphoreContext);
                }
            }

            // Re-reads the first stored record and marks it Completed with this run's name and
            // type, which lets the next concurrency check proceed immediately.
            await UpdateBaselineConcurrencyStatusAsync(ConcurrencyStatus.Completed,
                    processName, processType)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Uninstalls the baselines in the device.
        /// </summary>
        public async Task UninstallAllBaselinesAsync()
        {
            try
            {
                // With the coexistence flag on, uninstall goes through the conflict resolver.
                // Otherwise it goes only through the LGPO handler. Errors are logged and the
                // method returns normally.
                var isBaselineProfileCoexistenceFFEnabled = await baselineHelper.IsBaselineProfileCoexistenceFeatureEnabledAsync().ConfigureAwait(false);
                if (isBaselineProfileCoexistenceFFEnabled)
                {
                    await policyConflictResolver.UninstallBaselinesAsync().ConfigureAwait(false);
                    return;
                }

                await LGPOHandler.UninstallBaselineAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to uninstall the baselines.");
            }
        }

        /// <summary>
        /// Gets flag to check if lgpo baseline exist
        /// </summary>
        /// <returns></returns>
        public async Task<bool> IsLgpoBaselineExistAsync()
        {
            try
            {
                // The null-conditional operators turn a null status list into a null result, so
                // the count test below fails and the method returns false.
                var baselines = (await baselineStatusProvider.GetBaselineStatusesAsync().ConfigureAwait(false))
                ?.Where(baseline =>
                    baseline.BaselineType == BaselineTemplateType.LGPOCUSTOM ||
                    baseline.BaselineType == BaselineTemplateType.LGPO_GPDU)?.ToList();
                // True as soon as at least one row of either LGPO template type exists. A lookup
                // error also ends in false.
                if (baselines?.Count > 0)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error occurred while checking for existence of LGPO baselines in DB");
            }
            return false;
        }

        /// <summary>
        /// Gets flag to check if custom failed baseline exist
        /// </summary>
        /// <returns></returns>
        public async Task<bool> IsFailedCustomBaselineExistAsync()
        {
            try
            {
                // Besides the two LGPO template types, the row must have status FAILED_INSTALL and
                // error code 1003 exactly.
                var baselines = (await baselineStatusProvider.GetBaselineStatusesAsync().ConfigureAwait(false))
                ?.Where(baseline =>
                    (baseline.BaselineType == BaselineTemplateType.LGPOCUSTOM ||
                    baseline.BaselineType == BaselineTemplateType.LGPO_GPDU) && baseline.Status.Equals(Status.FAILED_INSTALL) && baseline.ErrorCode == 1003L)?.ToList();
                if (baselines?.Count > 0)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error occurred while checking for existence of custom baseline");
            }
            return false;
        }

        /// <summary>
        /// Clears the baselines with the given baselines
        /// </summary>
        /// <returns></returns>
        public async Task<bool> ClearBaselinesAsync()
        {
            try
            {
                // The rows are read before deletion, and this list is reused afterwards for
                // reporting removal.
                var baselines = await baselineStatusProvider.GetBaselineStatusesAsync().ConfigureAwait(false);
                // With no stored rows nothing is deleted or reported, and the method falls through
                // to return false.
                if (baselines.Count > 0)
                {
                    // Every stored row is deleted by its baseline id, whatever its status or type.
                    IEnumerable<string> baselineIds = baselines.Select(baseline => baseline.BaselineId.ToString());
                    bool isClearSuccess = await baselineStatusProvider.DeleteBaselineStatusesAsync(baselineIds.ToList()).ConfigureAwait(false);
                    // When V2 samples are in use, a sample is sent after the delete with source
                    // ClearSync, so it reflects the now empty table. Otherwise each cleared row is
                    // reported as CONFIRMED_REMOVAL.
                    if ((await baselineHelper.CanApplyBaselinesWithNoUserSessionAsync().ConfigureAwait(false)))
                    {
                        logger.LogDebug("BaselineNoUserSessionFeatureFlag is enabled. Sending empty baseline sample after clearing baselines");
                        await baselineSampleV2Reporter.SendBaselineSamples(CommonConstants.BaselineSampleSource.ClearSync.ToString(), false).ConfigureAwait(false);
                    }
                    else
                    {
                        await UpdateBaselineStatus(baselines).ConfigureAwait(false);
                    }
                    // Returns the delete result even if the report that follows it succeeded or
                    // failed independently. A report exception skips this and returns false.
                    return isClearSuccess;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to remove baselines from sqlite");
            }
            return false;
        }

        /// <summary>
        /// Waits for execution till the baseline is completed or wait time of 120 seconds.
        /// </summary>
        /// <returns></returns>
        public async Task WaitForExecutionAsync()
        {
            // The counter starts at one interval because each loop delays before it checks. Trace:
            // after delays 1 to 11 the record is read, with the counter at 10000 to 110000. After
            // delay 12 the counter is 120000 and the loop ends without another read. A run
            // therefore waits between 10 and 120 seconds.
            int waitMillSeconds = 10000;
            while (true)
            {
                logger.LogDebug("Sleep for 10 seconds");
                await Task.Delay(10000).ConfigureAwait(false);

                // baseline max wait time is 120 seconds
                if (waitMillSeconds >= 120000)
                {
                    break;
                }
                // Leaves early only once the stored record reads Completed. When the limit is
                // reached, the caller continues whatever the record says.
                if ((await BaselineInProgressAsync().ConfigureAwait(false)).Status == ConcurrencyStatus.Completed)
                {
                    break;
                }

                waitMillSeconds += 10000;
            }
        }

        /// <summary>
        /// Checks if can continues processing baseline.
        /// </summary>
        /// <param name="processName"></param>
        /// <param name="baselineConcurrencyStatusModel"></param>
        /// <returns></returns>
        public async Task<bool> CanContinueProcessingBaselineAsync(string processName, BaselineConcurrencyStatusModel baselineConcurrencyStatusModel)
        {
            // A record that is not InProgress, for example Completed, always allows the run. An
            // InProgress record allows it only when stale, or after the allowed process names have
            // waited.
            bool canContinue = true;
            logger.LogDebug("Checking the concurrency before executing the process for {ProcessName}. Status: {ConcurrencyStatus}", processName, baselineConcurrencyStatusModel.Status);
            if (baselineConcurrencyStatusModel.Status != ConcurrencyStatus.InProgress)
            {
                logger.LogDebug("Baseline concurrency status {Status} for the process {ProcessName} - {ProcessType}", baselineConcurrencyStatusModel.Status, baselineConcurrencyStatusModel.ProcessName, baselineConcurrencyStatusModel.ProcessType);
                return canContinue;
            }

            // Staleness is measured from the record's UpdatedDate in local time, against the
            // override "BaselineTimeout" with a default of 1800 seconds. For example, a record
            // updated 2400 seconds ago with the default timeout counts as abandoned, and the run
            // continues at once.
            TimeSpan td = DateTime.Now - baselineConcurrencyStatusModel.UpdatedDate;
            logger.LogDebug("Difference Date in seconds {TotalSeconds}", td.TotalSeconds);

            // Get Baseline Timeout
            var timeout = this.overrideConfig.GetValue<int>("BaselineTimeout", 1800);

            //Check if difference in seconds is greater than the default timeout of 1800seconds(30 minutes). 
            if (td.TotalSeconds > timeout)
            {
                return canContinue;
            }

            // Reached only for a fresh InProgress record, so the status test inside
            // PrioritizeProcessAsync always passes here.
            canContinue = await PrioritizeProcessAsync(processName, baselineConcurrencyStatusModel).ConfigureAwait(false);
            return canContinue;
        }

        /// <summary>
        /// Update the pending reboot and pending logout baselines to successful
        /// </summary>
        /// <returns>No return value</returns>
        public async Task UpdatePendingRebootAndLogoutToSuccessAsync(
            string processName,
            bool checkReboot,
            bool checkLogout,
            string baselineProcessSource)
        {
            logger.LogDebug("Updating pending reboot or pending logout baselines. Check Reboot: {checkReboot}, Check Logout: {checkLogout}.", checkReboot, checkLogout);
            var baselineThreadId = 0;
            // The DSM flag chooses the path and also controls the finally block, because only the
            // DSM branch takes the resolver lock.
            var baselineViaDsmEnabled = await baselineHelper.IsBaselineDeliveryViaDsmSupported().ConfigureAwait(false);
            var lockAcquired = false;
            try
            {
                // The legacy path guards this update with the same concurrency record as a full
                // sync, registered as an ApplyOnce run without reapply.
                if (!baselineViaDsmEnabled)
                {
                    var performConcurrencyCheckSucceeded = await PerformConcurrencyCheckAsync(
                        processName,
                        false,
                        ProcessType.ApplyOnce).ConfigureAwait(false);
                    if (!performConcurrencyCheckSucceeded)
                    {
                        return;
                    }

                    // On the legacy path the no-user-session flag decides whether changes are sent
                    // as V2 samples or as a status payload.
                    var isBaselineV2Enabled = await baselineHelper
                        .CanApplyBaselinesWithNoUserSessionAsync().ConfigureAwait(false);
                    await UpdatePendingRebootAndLogoutBaselinesAsync(checkReboot, checkLogout, isBaselineV2Enabled, baselineProcessSource).ConfigureAwait(false);
                    // Marks the record Completed only after a successful update. An exception
                    // jumps to the catch block and leaves the record InProgress until it becomes
                    // stale.
                    await UpdateBaselineConcurrencyStatusAsync(ConcurrencyStatus.Completed,
                        processName,
                        ProcessType.ApplyOnce).ConfigureAwait(false);
                    return;
                }

                // On the DSM path, promotion runs under the shared resolver lock instead of the
                // concurrency record, and always reports through V2 samples.
                baselineThreadId = Environment.CurrentManagedThreadId;
                await policyConflictResolver.WaitForLockAsync(processCancellationProvider.Cancellation, baselineThreadId, BaselineSemaphoreContext).ConfigureAwait(false);
                lockAcquired = true;
                await UpdatePendingRebootAndLogoutBaselinesAsync(checkReboot, checkLogout, true, baselineProcessSource).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error occurred while updating pending reboot and logout baselines");
            }
            finally
            {
                if (baselineViaDsmEnabled)
                {
                    policyConflictResolver.ReleaseLock(lockAcquired, baselineThreadId, BaselineSemaphoreContext);
                }
            }
        }

        public async Task ProcessExistingBaselinesAsync(BaselineConfiguration baselineConfiguration)
        {
            // Works only on baselines already stored on the device and only with DSM delivery. The
            // lock is held while the request is built and installed.
            int baselineThreadId = 0;
            var lockAcquired = false;
            logger.LogDebug("Re processing existing baselines with configuration {BaselineConfiguration}.", JsonConvert.SerializeObject(baselineConfiguration));
            try
            {
                // Returning here still passes through the finally block. ReleaseLock is called
                // with lockAcquired false and thread id 0.
                if (!await baselineHelper.IsBaselineDeliveryViaDsmSupported().ConfigureAwait(false))
                {
                    logger.LogDebug("Baselines via DSM not enabled, skipping processing via new handlers.");
                    return;
                }

                baselineThreadId = Environment.CurrentManagedThreadId;
                await policyConflictResolver.WaitForLockAsync(processCancellationProvider.Cancellation, baselineThreadId, BaselineSemaphoreContext).ConfigureAwait(false);
                lockAcquired = true;
                // A null request means there is nothing stored to apply, which is not an error.
                BaselineRequest baselineRequest = await baselinePayloadHelper.GetBaselineRequestForExistingBaselinesAsync(baselineConfiguration).ConfigureAwait(false);
                if (baselineRequest == null)
                {
                    logger.LogWarning("No baselines were available to process.");
                    return;
                }

                // Installation is delegated entirely to the conflict resolver, not to the handler
                // chain used by the legacy path.
                await policyConflictResolver.InstallBaselinesAsync(baselineRequest).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Apply existing baselines failed.");
            }
            finally
            {
                // Called on every exit. The lockAcquired flag tells the resolver whether this call
                // actually holds the lock.
                policyConflictResolver.ReleaseLock(lockAcquired, baselineThreadId, BaselineSemaphoreContext);
            }
        }

        public async Task ProcessBaselinesIfDeliveredViaDsmAsync(
            List<DesiredResource> desiredBaselineResources,
            DeviceStateEntity deviceStateEntity,
            bool triggeredByReassignment)
        {
            // DSM sync. Under the resolver lock it fills in missing creation times, records the
            // desired set for the enrolled user, and installs only when triggered by reassignment
            // or when drift is found.
            int baselineThreadId = 0;
            bool lockAcquired = false;
            logger.LogDebug("Processing baselines when delivered via DSM, triggered by reassignment : {TriggeredByReassignment}.", triggeredByReassignment);
            try
            {
                if (!await baselineHelper.IsBaselineDeliveryViaDsmSupported().ConfigureAwait(false))
                {
                    logger.LogDebug("Baselines via DSM not enabled, skipping processing through new handlers.");
                    return;
                }

                baselineThreadId = Environment.CurrentManagedThreadId;
                await policyConflictResolver.WaitForLockAsync(processCancellationProvider.Cancellation, baselineThreadId, BaselineSemaphoreContext).ConfigureAwait(false);
                lockAcquired = true;
                // Runs before the drift check and does not throw, so missing creation times are
                // filled in even on runs that end with no drift.
                await BackfillCreatedOnForExistingRecordsAsync(desiredBaselineResources).ConfigureAwait(false);
                // An absent baseline segment becomes an empty list, which counts as drift whenever
                // any resources are desired.
                var baselinesInDevice = GetBaselineSegmentData(deviceStateEntity);
                // The desired UUID list is saved for the enrollment user before the drift check,
                // so it is stored even when nothing gets installed.
                await baselineHelper.SaveDesiredBaselinesForUserAsync(deviceStateEntity.EnrollmentUserUuid, desiredBaselineResources.Select(x => x.Uuid).ToList()).ConfigureAwait(false);
                // Reassignment forces processing. Otherwise a run with no drift ends here, and the
                // registry key and install steps are skipped.
                if (!triggeredByReassignment && !HasDrift(desiredBaselineResources, baselinesInDevice))
                {
                    logger.LogDebug("No drift exists between device and desired state for baseline resource.");
                    return;
                }

                // Takes both the device entries and the desired resources, so it runs only on runs
                // that go on to build a request.
                baselinePayloadHelper.UpdateAllBaselinesUnassignedRegistryKey(baselinesInDevice, desiredBaselineResources);
                // Reassignment sets both reapply and forceReapply, and onlyApplyUserSession is
                // always false here. The last two arguments are fixed to true.
                BaselineConfiguration baselineConfiguration = new BaselineConfiguration(
                    triggeredByReassignment,
                    triggeredByReassignment,
                    await baselineHelper.IsActiveUserSessionAsync().ConfigureAwait(false),
                    false,
                    true,
                    true) ;
                // The request is built for exactly the desired UUIDs. A null result means nothing
                // is applicable, and the install is skipped.
                BaselineRequest baselineRequest = await baselinePayloadHelper.GetBaselineRequestIfDsmEnabledAsync(baselineConfiguration, desiredBaselineResources.Select(x => x.Uuid).ToList()).ConfigureAwait(false);
                if (baselineRequest == null)
                {
                    logger.LogWarning("No baselines were available to process.");
                    return;
                }

                await policyConflictResolver.InstallBaselinesAsync(baselineRequest).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Baseline processing via DSM failed.");
            }
            finally
            {
                // Releases on every exit, including the early returns and the failures caught
                // above.
                policyConflictResolver.ReleaseLock(lockAcquired, baselineThreadId, BaselineSemaphoreContext);
            }
        }

        /// <summary>
        /// Backfills CreatedOn for existing baseline status records using CreatedOn values from desired DSM resources.
        /// </summary>
        /// <param name="desiredBaselineResources">Latest Baseline Desired Resources</param>
        private async Task BackfillCreatedOnForExistingRecordsAsync(List<DesiredResource> desiredBaselineResources)
        {
            // Copies creation times from desired resources into status rows where CreatedOn is
            // missing or DateTime.MinValue. Any failure is logged so that the DSM sync carries on.
            try
            {
                // Null or empty input leaves the rows unchanged, because there is no source of
                // creation times.
                if (desiredBaselineResources == null || !desiredBaselineResources.Any())
                {
                    return;
                }

                var createdAtByBaselineId = new Dictionary<Guid, DateTime>();
                var toSave = new List<BaselineStatusModel>();

                // Only rows that are not removed and have no usable CreatedOn are candidates. Rows
                // that already have a real value are never overwritten.
                var statuses = (await baselineStatusProvider.GetNonRemovedBaselineStatusesAsync().ConfigureAwait(false))
                    .Where(b => !b.CreatedOn.HasValue || b.CreatedOn.Value == DateTime.MinValue);

                if (!statuses.Any())
                {
                    logger.LogDebug("Skipping baseline createdOn backfill.");
                    return;
                }

                // Builds the lookup before touching any row. A later resource with the same Uuid
                // replaces an earlier one's time, because the indexer assignment overwrites it.
                foreach (var resource in desiredBaselineResources)
                {
                    // The value must parse in the round-trip "o" format and must not be
                    // DateTimeOffset.MinValue. Null resources, missing properties and unparsable
                    // values are skipped silently.
                    if (resource?.Properties != null &&
                        resource.Properties.TryGetValue(ResourceCreatedAt, out var createdAtString) &&
                        DateTimeOffset.TryParseExact(createdAtString, "o", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind, out var createdAt) &&
                        createdAt != DateTimeOffset.MinValue)
                    {
                        // Stored as UTC. For example, a value with an offset of +02:00 is stored
                        // two hours earlier on the clock.
                        createdAtByBaselineId[resource.Uuid] = createdAt.UtcDateTime;
                    }
                }
                logger.LogDebug("Starting to backfill createdOn for baselines.");
                {
                    foreach (var status in statuses)
                    {
                        // A candidate row with no matching resource is logged and left unchanged.
                        // The others are saved together in one call below.
                        if (!createdAtByBaselineId.TryGetValue(status.BaselineId, out var createdOn))
                        {
                            logger.LogError("Created time not found for baseline: {BaselineName}, UUID: {BaselineId}. Skipping backfill for this record.",
                                status.BaselineName, status.BaselineId);
                            continue;
                        }
                        status.CreatedOn = createdOn;
                        toSave.Add(status);
                        logger.LogDebug("Backfilling CreatedOn for baseline: {BaselineName}, UUID: {BaselineId}, CreatedOn: {CreatedOn}.", status.BaselineName, status.BaselineId, status.CreatedOn);
                    }
                }
                if (toSave.Count > 0)
                {
                    await baselineStatusProvider.SaveBaselineStatusAsync(toSave).ConfigureAwait(false);
                    logger.LogInformation("Backfilled CreatedOn for {Count} existing baseline status record(s).",
                        toSave.Count);
                }
            }
            catch (Exception ex)
            {
                // If backfill fails, we do not want to break DSM pipeline
                logger.LogError(ex, "An error occurred while backfilling CreatedOn for existing baseline status records. DSM sync will continue.");
            }
        }

        /// <summary>
        /// Determines whether a failed baseline should be retried during command processing.
        /// While processing baselines, we use HasPrerequisiteFailures along with status to retry
        /// If we rely only on status, successful baselines with prerequisite failures will never be
        /// retried. 
        /// </summary>
        private static bool DoesBaselineNeedRetryDuringCommandProcessing(BaselineEntity dbBaseline)
        {
            // A baseline is retried if its install failed, or if it is otherwise successful but
            // has prerequisite failures. Without the second check such baselines would never be
            // found as drift.
            return dbBaseline.Status == Status.FAILED_INSTALL
                || dbBaseline.HasPrerequisiteFailures;
        }

        /// <summary>
        /// Updates the pending reboot and pending logout baselines to successful.
        /// </summary>
        /// <param name="checkReboot">if set to <c>true</c> [check reboot].</param>
        /// <param name="checkLogout">if set to <c>true</c> [check logout].</param>
        /// <param name="isBaselineV2SampleEnabled">if set to <c>true</c> [send baseline V2 samples].</param>
        /// <param name="baselineProcessSource">The baseline process source in a string</param>
        private async Task UpdatePendingRebootAndLogoutBaselinesAsync(bool checkReboot, bool checkLogout, bool isBaselineV2SampleEnabled, string baselineProcessSource)
        {
            // With both checks off, nothing is read from storage or reported.
            if (!checkReboot && !checkLogout)
            {
                return;
            }
            var baselineStatuses = await baselineStatusProvider.GetBaselineStatusesAsync().ConfigureAwait(false);
            if (baselineStatuses == null || baselineStatuses.Count == 0)
            {
                return;
            }
            List<VELVEREN.Win32.BaselineGPO.Model.Baseline> baselines = new List<VELVEREN.Win32.BaselineGPO.Model.Baseline>();
            // The device UUID and boot time are read once and shared by both scans.
            var deviceUuid = await baselineHelper.GetDeviceUUIDAsync().ConfigureAwait(false);
            var lastRebootTime = helper.GetBootTime();
            // Each scan saves its promoted rows to local storage immediately, before anything is
            // reported below.
            if (checkReboot)
            {
                // get all the baselines which is in pending reboot and last applied on is less than the last reboot time
                // add all of them to the list with success status
                List<Model.Baseline> baselinesToAdd = await GetPendingRebootBaselinesToUpdateAsync(baselineStatuses, deviceUuid, lastRebootTime).ConfigureAwait(false);
                baselines.AddRange(baselinesToAdd);
            }

            // The logout scan gets the boot time too, because a reboot also counts as ending the
            // previous session.
            if (checkLogout)
            {
                // get all the baselines which is in pending logout and last applied on is less than the last login time
                // add all of them to the list with success status
                List<Model.Baseline> baselinesToAdd = await GetPendingLogoutBaselinesToUpdateAsync(baselineStatuses, deviceUuid, lastRebootTime).ConfigureAwait(false);
                baselines.AddRange(baselinesToAdd);
            }

            // Nothing is reported unless at least one row was promoted.
            if (baselines.Count > 0)
            {
                // In V2 mode a full sample is sent with the given source and the true flag, and
                // the payload of only the changed rows is not sent.
                if (isBaselineV2SampleEnabled)
                {
                    logger.LogDebug("Sending BaselineV2Sample since installation status changed on device reboot/ user sign-in");
                    await baselineSampleV2Reporter.SendBaselineSamples(baselineProcessSource, true).ConfigureAwait(false);
                    return;
                }

                var payload = new BaselineStatusPayload()
                {
                    Baselines = baselines,
                };

                await baselineHelper.UpdateBaselineStatusAsync(payload).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Checks for baseline drift.
        /// </summary>
        /// <param name="desiredBaselineResources"></param>
        /// <param name="baselinesInDevice"></param>
        /// <returns>Return true, if drift exist else false.</returns>
        private bool HasDrift(List<DesiredResource> desiredBaselineResources,
            List<BaselineEntity> baselinesInDevice)
        {
            // Any difference in count is drift. For example, 3 entries on the device against 2
            // desired resources returns true without comparing any entry.
            if (baselinesInDevice.Count != desiredBaselineResources.Count)
            {
                logger.LogDebug("Baseline Drift detected. Count is not equal. Device count : {DeviceStateBaselineCount}, Desired count : {DesiredBaselineResourcesCount}",
                    baselinesInDevice.Count, desiredBaselineResources.Count);
                return true;
            }

            // ToDictionary throws on a duplicate BaselineUuid in the device state. The caller's
            // catch block ends that sync run.
            var deviceDictionary = baselinesInDevice.ToDictionary(b => b.BaselineUuid, b => b);

            foreach (var desiredResource in desiredBaselineResources)
            {
                var baselineUUID = desiredResource.Uuid;

                if (!deviceDictionary.TryGetValue(baselineUUID, out var baselineEntity))
                {
                    logger.LogDebug("Baseline Drift detected. Baseline {BaselineUUID} not found in device", baselineUUID);
                    return true;
                }

                // The desired version is a string and is parsed as an integer. A non-numeric
                // version throws, and the caller handles it the same way.
                int desiredVersion = int.Parse(desiredResource.Version);
                if (baselineEntity.BaselineVersion != desiredVersion)
                {
                    logger.LogDebug("Baseline drift detected. Property: Version, Device Value: {DeviceValue}, Desired Value : {DesiredValue}", baselineEntity.BaselineVersion, desiredVersion);
                    return true;
                }
                // Even when the version matches, a failed install or a prerequisite failure counts
                // as drift, so the baseline is sent again.
                if (DoesBaselineNeedRetryDuringCommandProcessing(baselineEntity))
                {
                    logger.LogDebug("Baseline drift detected. Baseline {BaselineName} has failed previously.", baselineEntity.BaselineName);
                    return true;
                }
            }
            // Reached only when every desired resource matched by UUID and version and none needs
            // a retry. The device entries are then mapped to status models.
            var statuses = baselinesInDevice.Select(s => new BaselineStatusModel
            {
                BaselineId = s.BaselineUuid,
                BaselineName = s.BaselineName,
                BaselineHash = s.BaselineHash,
                HashType = s.HashAlgorithm,
                Status = s.Status
            }).ToList();

            // The final result is passed through unchanged from the helper's zip check of the
            // device entries, so that helper alone decides the last case.
            return baselinePayloadHelper.AreExistingBaselineZipsValid(statuses);
        }

        /// <summary>
        /// Gets the baseline segment entity data from device state entity.
        /// </summary>
        private List<BaselineEntity> GetBaselineSegmentData(DeviceStateEntity deviceStateEntity)
        {
            // Reads the segment named "baseline". The serialized segment is logged before the null
            // check, so an absent segment is logged as null.
            var backBaselineSegmentData = deviceStateEntity.GetSegmentAs<BaselineSegment>("baseline");
            logger.LogDebug("Baseline segment data {BaselineSegment}", JsonConvert.SerializeObject(backBaselineSegmentData));
            return backBaselineSegmentData?.Baselines ?? new List<BaselineEntity>();
        }

        /// <summary>
        /// Update the baseline status.
        /// </summary>
        /// <param name="statuses">The statuses.</param>
        private async Task UpdateBaselineStatus(List<BaselineStatusModel> statuses)
        {
            List<VELVEREN.Win32.BaselineGPO.Model.Baseline> baselines = new List<VELVEREN.Win32.BaselineGPO.Model.Baseline>();

            var deviceUuid = await baselineHelper.GetDeviceUUIDAsync().ConfigureAwait(false);
            foreach (var status in statuses)
            {
                // Each cleared row is reported as CONFIRMED_REMOVAL, keeping its id, version and
                // name, and all rows go out in one payload.
                VELVEREN.Win32.BaselineGPO.Model.Baseline baseline = new Model.Baseline()
                {
                    BaselineUuid = status.BaselineId,
                    Status = (int)Status.CONFIRMED_REMOVAL,
                    BaselineVersion = status.BaselineVersion,
                    BaselineName = status.BaselineName,
                    DeviceUUID = deviceUuid
                };

                baselines.Add(baseline);
            }

            var payload = new BaselineStatusPayload()
            {
                Baselines = baselines,
            };

            await baselineHelper.UpdateBaselineStatusAsync(payload).ConfigureAwait(false);
        }

        private async Task<bool> PerformConcurrencyCheckAsync(string processName, bool reapply, ProcessType processType, bool forceReapply = false)
        {
            // Held for both the read and the write of the record, so two concurrent entry points
            // cannot both see a free record and both start. It is released in finally even if a
            // call throws.
            await semaphoreSlim.WaitAsync().ConfigureAwait(false);
            try
            {
                var baselineConcurrencyStatus = await BaselineInProgressAsync().ConfigureAwait(false);
                // With no record at all, a plain reapply is refused because no first sync has ever
                // run. A forced reapply is treated as a normal first run.
                if (baselineConcurrencyStatus is null && reapply && !forceReapply)
                {
                    logger.LogInformation("Exiting Baseline Reapply process because the baseline sync has not started yet");
                    return false;
                }

                // A missing record is created already InProgress. The update call below then
                // receives null and does not write anything more.
                if (baselineConcurrencyStatus is null)
                {
                    logger.LogDebug("No process is running");
                    await CreateBaselineConcurrencyStatusAsync(processName, processType).ConfigureAwait(false);
                }
                else if (!await CanContinueProcessingBaselineAsync(processName, baselineConcurrencyStatus).ConfigureAwait(false))
                {
                    logger.LogInformation("Already a process is running to apply the Baseline");
                    return false;
                }

                logger.LogDebug("Updating baseline to InProcess");
                // For an existing record, this overwrites it with this run's name, type, the
                // current time and InProgress. The process that owned it before loses ownership.
                await UpdateBaselineConcurrencyStatusAsync(baselineConcurrencyStatus, ConcurrencyStatus.InProgress, processName, processType).ConfigureAwait(false);

                return true;
            }
            finally
            {
                semaphoreSlim.Release();
            }
        }

        private async Task<BaselineConcurrencyStatusModel> BaselineInProgressAsync()
        {
            // Only the first stored row is used as the single concurrency record. The result is
            // null when no rows exist.
            return (await baselineConcurrencyStatusProvider.GetBaselineConcurrencyStatusesAsync().ConfigureAwait(false)).FirstOrDefault();
        }

        private async Task CreateBaselineConcurrencyStatusAsync(string processName, ProcessType processType = ProcessType.ApplyOnce)
        {
            // Both dates use local time, matching the DateTime.Now comparison in the staleness
            // check.
            var baselineConcurrencyStatus = new BaselineConcurrencyStatusModel
            {
                ProcessName = processName,
                Status = ConcurrencyStatus.InProgress,
                CreatedDate = DateTime.Now,
                UpdatedDate = DateTime.Now,
                ProcessType = processType
            };

            await baselineConcurrencyStatusProvider.SaveBaselineConcurrencyStatusAsync(baselineConcurrencyStatus).ConfigureAwait(false);
        }

        private async Task UpdateBaselineConcurrencyStatusAsync(BaselineConcurrencyStatusModel concurrencyStatusModel,
            ConcurrencyStatus concurrencyStatus, string processName, ProcessType processType)
        {
            try
            {
                // A null model makes this call do nothing. Save errors are logged and not thrown,
                // so callers cannot tell whether the write happened.
                if (concurrencyStatusModel != null)
                {
                    concurrencyStatusModel.Status = concurrencyStatus;
                    concurrencyStatusModel.ProcessName = processName;
                    concurrencyStatusModel.UpdatedDate = DateTime.Now;
                    concurrencyStatusModel.ProcessType = processType;
                    await baselineConcurrencyStatusProvider.SaveBaselineConcurrencyStatusAsync(concurrencyStatusModel)
                        .ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error occurred while updating baseline concurrency status");
            }
        }

        private async Task UpdateBaselineConcurrencyStatusAsync(ConcurrencyStatus concurrencyStatus, string processName, ProcessType processType)
        {
            logger.LogDebug("Updating baseline concurrency status: {concurrencyStatus}, processName: {processName}, {processType}", concurrencyStatus, processName, processType);
            try
            {
                // Re-reads the record just before writing, so the latest stored row is the one
                // updated.
                var baselineConcurrencyStatus = await BaselineInProgressAsync().ConfigureAwait(false);
                await UpdateBaselineConcurrencyStatusAsync(baselineConcurrencyStatus, concurrencyStatus,
                    processName, processType).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error occurred while updating baseline concurrency status");
            }
            finally
            {
                logger.LogDebug("Completed update of baseline concurrency status.");
            }
        }

        private async Task<bool> PrioritizeProcessAsync(string processName, BaselineConcurrencyStatusModel baselineConcurrencyStatus)
        {
            var canContinue = true;
            // For the two listed process names, the method waits up to 120 seconds and then
            // returns true whether or not the other run finished. Any other name is refused
            // without waiting.
            if (baselineConcurrencyStatus.Status != ConcurrencyStatus.Completed)
            {
                switch (processName)
                {
                    case "AWProcessCommands":
                        await WaitForExecutionAsync()
                            .ConfigureAwait(false);
                        break;
                    case "TaskScheduler":
                        await WaitForExecutionAsync()
                            .ConfigureAwait(false);
                        break;
                    default:
                        logger.LogError("Invalid process name {processName} found", processName);
                        canContinue = false;
                        break;
                }
            }

            return canContinue;
        }

        /// <summary>
        /// <para>Summary:</para>
        /// This method calculates all baselines with a NeedsReboot status and identifies those whose last application (reboot) time is earlier than the reboot time.
        /// </summary>
        /// <returns>The baselines updated to success.</returns>
        private async Task<List<Model.Baseline>> GetPendingRebootBaselinesToUpdateAsync(List<BaselineStatusModel> baselineStatuses, string deviceUuid, DateTime lastRebootTime)
        {
            // Promotes baselines in Pending_Reboot whose last apply happened before the last boot,
            // because the required reboot has taken place since.
            var baselines = new List<Model.Baseline>();
            var filteredBaselines = baselineStatuses.Where(x => x.Status == Status.Pending_Reboot);
            logger.LogDebug("Baselines: Last reboot time is {lastRebootTime}", lastRebootTime.ToString("O"));
            // check if pending reboot baseline status and last reboot time of device comparison
            // update the status to success if last reboot time is greater than last applied time
            foreach (var item in filteredBaselines)
            {
                // The apply date is converted to UTC. DateTime comparison uses only ticks and
                // ignores Kind, so the boot time must be on the same time base for the test below
                // to hold.
                DateTime? lastAppliedOn = item.LastAppliedDate?.ToUniversalTime();
                if (lastAppliedOn is null)
                {
                    logger.LogError("Last applied date is null for the baseline {uuid}", item.BaselineId);
                    continue;
                }

                // For example, an apply 5 minutes before the last boot counts as rebooted. An
                // apply after the boot keeps the row pending until the next boot.
                if (lastAppliedOn < lastRebootTime)
                {
                    var baseline = new Model.Baseline()
                    {
                        BaselineUuid = item.BaselineId,
                        Status = (int)Status.CONFIRMED_INSTALL,
                        BaselineVersion = item.BaselineVersion,
                        BaselineName = item.BaselineName,
                        DeviceUUID = deviceUuid
                    };

                    baselines.Add(baseline);
                    // The stored row changes to CONFIRMED_INSTALL at the same time as it is added
                    // to the report list, so a later scan will not pick it up again.
                    item.Status = Status.CONFIRMED_INSTALL;
                    logger.LogDebug("Updates the baseline {name} applied on {lastAppliedAt} with the success status", item.BaselineName, lastAppliedOn);
                    await baselineStatusProvider.SaveBaselineStatusAsync(item).ConfigureAwait(false);
                }
            }
            return baselines;
        }

        /// <summary>
        /// <para>Summary:</para>
        /// This method calculates all baselines with a NeedsLogout status and identifies those whose last application (logout) time is earlier than the sign-in time.
        /// </summary>
        /// <returns>The baselines updated to success.</returns>
        private async Task<List<Model.Baseline>> GetPendingLogoutBaselinesToUpdateAsync(List<BaselineStatusModel> baselineStatuses, string deviceUuid, DateTime lastRebootTime)
        {
            var baselines = new List<Model.Baseline>();
            // Without a known logon time, no PENDING_LOGOUT row is promoted, even one that
            // predates the last boot.
            var lastLoginTime = helper.GetLogonTime();
            if (!lastLoginTime.HasValue)
            {
                return baselines;
            }

            logger.LogDebug("Baselines: Last login time is {lastLoginTime} and reboot  time is {lastRebootTime}", lastLoginTime.Value.ToString("O"), lastRebootTime.ToString("O"));
            var filteredBaselines = baselineStatuses.Where(x => x.Status == Status.PENDING_LOGOUT);
            foreach (var item in filteredBaselines)
            {
                DateTime? lastAppliedOn = item.LastAppliedDate?.ToUniversalTime();
                if (lastAppliedOn is null)
                {
                    logger.LogError("Last applied date is null for the baseline {uuid}", item.BaselineId);
                    continue;
                }

                // Either a sign-in or a boot after the last apply is enough. For example, an apply
                // after the last boot but before the last logon is still promoted.
                if (lastAppliedOn < lastLoginTime || lastAppliedOn < lastRebootTime)
                {
                    var baseline = new Model.Baseline()
                    {
                        BaselineUuid = item.BaselineId,
                        Status = (int)Status.CONFIRMED_INSTALL,
                        BaselineVersion = item.BaselineVersion,
                        BaselineName = item.BaselineName,
                        DeviceUUID = deviceUuid
                    };

                    baselines.Add(baseline);
                    item.Status = Status.CONFIRMED_INSTALL;
                    logger.LogDebug("Updates the baseline {name} applied on {lastAppliedAt} with the success status", item.BaselineName, lastAppliedOn);
                    await baselineStatusProvider.SaveBaselineStatusAsync(item).ConfigureAwait(false);
                }
            }
            return baselines;
        }
    }
}
