/*
 * Runs the install and uninstall operations for security baselines and ADMX profiles, and
 * serializes the uninstall and profile entry points behind one single-slot semaphore. Each of
 * those entry points opens a shared log file scope, takes the lock and hands off to a private
 * handler, then releases the lock in a finally block. The handlers prepare and back up a baseline
 * request, decide whether baselines or profiles must first be reverted, and then reapply both in
 * the order returned by the policy apply order helper. Post-installation actions run only after
 * both kinds of policy have been applied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.BaselineGPO.AdmxProfile;
using VELVEREN.Win32.BaselineGPO.Interface;
using VELVEREN.Win32.BaselineGPO.Model;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Common;
using EvviNo.Hub.Logging;

namespace VELVEREN.Win32.BaselineGPO.ConflictResolution
{
    public class PolicyConflictResolver : IPolicyConflictResolver
    {
        /// <summary>
        /// Name passed to BeginLogFileScope by every public entry point, so the log entries of all
        /// these operations fall under one scope name.
        /// </summary>
        private const string LogFileScopeName = "AdmxBaselinesCoexistence";
        /// <summary>
        /// Acts as an async mutex around baseline and profile changes; SemaphoreSlim is not
        /// reentrant, so code holding it must call only the private handlers and never another
        /// locking public method, or it would wait forever.
        /// </summary>
        private readonly SemaphoreSlim baselineProfileCoexistenceLockSlim;
        private readonly IBaselineHelper baselineHelper;
        private readonly IBaselineManager baselineManager;
        private readonly IAdmxProfileManager admxProfileManager;
        private readonly IPolicyApplyOrderHelper policyApplyOrderHelper;
        private readonly IBaselinePayloadHelper baselinePayloadHelper;
        private readonly ILogger<PolicyConflictResolver> logger;
        private readonly IProcessCancellationProvider processCancellationProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="PolicyConflictResolver"/> class.
        /// </summary>
        public PolicyConflictResolver(ILogger<PolicyConflictResolver> logger, IBaselineHelper baselineHelper,
            IBaselineManager baselineManager, IAdmxProfileManager admxProfileManager,
            IPolicyApplyOrderHelper policyApplyOrderHelper, IBaselinePayloadHelper baselinePayloadHelper,
            IProcessCancellationProvider processCancellationProvider)
        {
            // An initial count of 1 lets the first waiter enter at once, and a maximum of 1 makes
            // any extra Release throw SemaphoreFullException, which ReleaseLock catches.
            this.baselineProfileCoexistenceLockSlim = new SemaphoreSlim(1, 1);
            this.logger = logger;
            this.baselineHelper = baselineHelper;
            this.baselineManager = baselineManager;
            this.admxProfileManager = admxProfileManager;
            this.policyApplyOrderHelper = policyApplyOrderHelper;
            this.baselinePayloadHelper = baselinePayloadHelper;
            this.processCancellationProvider = processCancellationProvider;
        }

        /// <summary>
        /// Waits for exclusive access to the baseline profile coexistence resource.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token to observe while waiting.</param>
        /// <param name="threadId">The managed thread ID of the caller, used for diagnostic logging.</param>
        /// <param name="context">The operation context used for diagnostic logging.</param>
        /// <returns>A task that completes when the lock is acquired.</returns>
        public async Task WaitForLockAsync(CancellationToken cancellationToken, int threadId, string context)
        {
            logger.LogDebug("{Context} - Thread {ThreadId} attempting to acquire lock.", context, threadId);
            // If the token is cancelled before the slot is free, WaitAsync throws
            // OperationCanceledException and the lock is not held, which is why callers set their
            // lockAcquired flag only after this await returns.
            await baselineProfileCoexistenceLockSlim.WaitAsync(cancellationToken).ConfigureAwait(false);
            logger.LogDebug("{Context} - Thread {ThreadId} successfully acquired lock.", context, threadId);
        }

        /// <summary>
        /// Releases the lock previously acquired by <see cref="WaitForLockAsync"/> when this operation owns it.
        /// </summary>
        /// <param name="lockAcquired">Indicates whether this operation successfully acquired the lock.</param>
        /// <param name="threadId">The managed thread ID captured when the lock was acquired.</param>
        /// <param name="context">The operation context used for diagnostic logging.</param>
        public void ReleaseLock(bool lockAcquired, int threadId, string context)
        {
            // Callers pass false when the wait threw or was cancelled; releasing in that case
            // would add a slot that no one took.
            if (!lockAcquired)
            {
                return;
            }

            try
            {
                // Release returns the previous count, which is not needed here.
                _ = baselineProfileCoexistenceLockSlim.Release();
                logger.LogDebug("{Context} - Thread {ThreadId} released lock successfully.", context, threadId);
            }
            catch (SemaphoreFullException ex)
            {
                // The error is logged and not rethrown, so a call from a finally block cannot
                // replace an exception already propagating from the try block.
                logger.LogError(
                    ex,
                    "{Context} - Thread {ThreadId} failed to release lock — semaphore already at max count.",
                    context,
                    threadId);
            }
        }

        /// <inheritdoc />
        public async Task InstallBaselinesAsync(BaselineRequest baselineEntities)
        {
            // The using declaration keeps the log scope open until the method returns, which
            // covers all the awaited work below.
            using var _ = logger.BeginLogFileScope(LogFileScopeName);
            try
            {
                await HandleBaselineRequestAsync(baselineEntities).ConfigureAwait(false);
                logger.LogDebug("Baselines - Baseline and Admx Profiles execution completed.");
            }
            catch (Exception e)
            {
                logger.LogError(e, "An error occurred while attempting to install baselines.");
                // Rethrowing with a bare throw keeps the original stack trace, so the caller still
                // sees the install failure after it has been logged.
                throw;
            }
        }

        /// <inheritdoc />
        public async Task UninstallBaselinesAsync()
        {
            using var _ = logger.BeginLogFileScope(LogFileScopeName);
            // Captured before the first await, because with ConfigureAwait(false) the rest of the
            // method may resume on a different thread; the same id is then logged at both acquire
            // and release.
            var threadId = Environment.CurrentManagedThreadId;
            // Stays false until WaitAsync completes, so the finally block releases only a lock
            // this call actually holds.
            var lockAcquired = false;
            try
            {
                await WaitForLockAsync(processCancellationProvider.Cancellation, threadId, "Baselines Uninstall").ConfigureAwait(false);
                lockAcquired = true;
                await baselineManager.UninstallBaselinesAsync().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // All exceptions are logged and swallowed, including cancellation while waiting
                // for the lock, so the returned task completes normally even when nothing was
                // uninstalled.
                logger.LogError(e, "An error occurred while attempting to uninstall all baselines.");
            }
            finally
            {
                ReleaseLock(lockAcquired, threadId, "Baselines Uninstall");
            }
        }

        /// <summary>
        ///     Handles applying Admx profiles
        /// </summary>
        public async Task<Dictionary<Guid, ExecutionResult>> InstallAdmxProfilesAsync(
            IEnumerable<AdmxDduiProfileEntity> profileEntities)
        {
            using var _ = logger.BeginLogFileScope(LogFileScopeName);
            var threadId = Environment.CurrentManagedThreadId;
            var lockAcquired = false;
            try
            {
                await WaitForLockAsync(processCancellationProvider.Cancellation, threadId, "Admx Profiles").ConfigureAwait(false);
                lockAcquired = true;
                // The handler returns the per-profile results from the ADMX profile manager, keyed
                // by Guid.
                var executionResults = await HandleProfilesInstallationAsync(profileEntities).ConfigureAwait(false);
                logger.LogDebug("Profiles - Baseline and Admx Profiles execution completed.");
                return executionResults;
            }
            catch (Exception e)
            {
                logger.LogError(e, "An error occurred while attempting to install Admx profiles.");
                // Unlike the uninstall entry points, failures here are rethrown to the caller
                // after logging.
                throw;
            }
            finally
            {
                ReleaseLock(lockAcquired, threadId, "Admx Profiles");
            }
        }

        /// <inheritdoc />
        public async Task ReinstallAllAdmxProfilesAsync()
        {
            using var _ = logger.BeginLogFileScope(LogFileScopeName);
            var threadId = Environment.CurrentManagedThreadId;
            var lockAcquired = false;
            try
            {
                await WaitForLockAsync(processCancellationProvider.Cancellation, threadId, "Admx Profiles Reinstall").ConfigureAwait(false);
                lockAcquired = true;
                // The currently saved profiles are passed straight back to the install call;
                // nothing is reverted first on this path.
                var savedProfiles = await admxProfileManager.GetAdmxProfilesAsync().ConfigureAwait(false);
                await admxProfileManager.InstallAdmxProfilesAsync(savedProfiles).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // Failures are logged and swallowed, so callers cannot tell from the task whether
                // the profiles were reapplied.
                logger.LogError(e, "An error occurred while attempting to reapply ADMX profiles.");
            }
            finally
            {
                ReleaseLock(lockAcquired, threadId, "Admx Profiles Reinstall");
            }
        }

        /// <summary>
        /// UninstallAdmxProfileAsync - Handles removing the Admx profile based on the given profile;
        /// Once the profile is removed, it will reinstall the baselines and the remaining Admx profiles
        /// </summary>
        public async Task<ExecutionResult> UninstallAdmxProfileAsync(string profileGroupId)
        {
            using var _ = logger.BeginLogFileScope(LogFileScopeName);
            var threadId = Environment.CurrentManagedThreadId;
            var lockAcquired = false;
            try
            {
                await WaitForLockAsync(processCancellationProvider.Cancellation, threadId, "Admx Profile Uninstall").ConfigureAwait(false);
                lockAcquired = true;
                // The result is awaited inside the try, so the finally block releases the lock
                // only after the whole removal and reapply have finished.
                return await HandleAdmxProfileRemovalAsync(profileGroupId).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                logger.LogError(e, "An error occurred while attempting to uninstall Admx profile.");
                // Any exception, including cancellation of the lock wait, is reported as
                // REMEDIATION_FAILED instead of being thrown.
                return new ExecutionResult
                {
                    ExecutionStatus = ExecutionStatus.REMEDIATION_FAILED
                };
            }
            finally
            {
                ReleaseLock(lockAcquired, threadId, "Admx Profile Uninstall");
            }
        }

        /// <inheritdoc />
        public async Task<bool> UninstallAllAdmxProfilesAsync()
        {
            using var _ = logger.BeginLogFileScope(LogFileScopeName);
            var threadId = Environment.CurrentManagedThreadId;
            var lockAcquired = false;
            try
            {
                await WaitForLockAsync(processCancellationProvider.Cancellation, threadId, "Admx Profiles Uninstall All").ConfigureAwait(false);
                lockAcquired = true;
                // The revert runs synchronously while the lock is held; an exception from it is
                // turned into a false result below.
                return admxProfileManager.RevertAllAdmxProfiles();
            }
            catch (Exception e)
            {
                logger.LogError(e, "An error occurred while attempting to uninstall all Admx profiles.");
                return false;
            }
            finally
            {
                ReleaseLock(lockAcquired, threadId, "Admx Profiles Uninstall All");
            }
        }

        #region Private

        /// <summary>
        /// Prepares and backs up the request first and aborts the baseline install if either step
        /// fails; the one exception is a reapply request with no baselines, where the saved
        /// profiles are reverted and installed again.
        /// </summary>
        private async Task HandleBaselineRequestAsync(BaselineRequest baselineRequest)
        {
            if (!await PrepareAndBackupBaselineAsync(baselineRequest).ConfigureAwait(false))
            {
                logger.LogError(
                    "Failed to prepare or backup baselines. Aborting baseline installation process.");

                if (baselineRequest.Configuration.Reapply)
                {
                    // A null list and an empty list are treated the same way.
                    if (baselineRequest.Baselines == null || baselineRequest.Baselines.Count == 0)
                    {
                        logger.LogDebug(
                            "Baselines reapply is configured for the device, and the baselines list is empty. Proceeding to profile reapply.");
                        var profiles = await admxProfileManager.GetAdmxProfilesAsync().ConfigureAwait(false);
                        // When there are no saved profiles, nothing is reverted or installed, so
                        // an empty reapply leaves the device as it is.
                        if (profiles.Any())
                        {
                            admxProfileManager.RevertAllAdmxProfiles();
                            await admxProfileManager.InstallAdmxProfilesAsync(profiles).ConfigureAwait(false);
                        }
                    }
                }

                return;
            }

            // Read before any revert below, so this list is the set of profiles put back after a
            // full revert.
            var savedProfiles = await admxProfileManager.GetAdmxProfilesAsync().ConfigureAwait(false);
            var isRevertRequired = baselineManager.IsRevertRequired(baselineRequest);
            // Per the log message, the baseline RevertAll also reverts the profiles, so no
            // separate profile revert is made on this path.
            if (isRevertRequired)
            {
                logger.LogDebug(
                    "Reverting all baselines and profiles as per the policy order. Profile revert is handled by baseline revert all.");
                baselineManager.RevertAll(baselineRequest);
            }

            var applyOrder = await policyApplyOrderHelper.GetApplyPolicyOrderAsync().ConfigureAwait(false);
            logger.LogDebug("Policy apply order is set to {ApplyOrder}.", applyOrder);
            // With ProfilesFirst, the saved profiles are reinstalled only when a revert took
            // place, and the baselines then go on top; in the other order the baselines are
            // installed first and the profiles are always installed after them.
            if (applyOrder == PolicyApplyOrder.ProfilesFirst)
            {
                if (isRevertRequired)
                {
                    await admxProfileManager.InstallAdmxProfilesAsync(savedProfiles).ConfigureAwait(false);
                }

                await baselineManager.InstallBaselinesAsync(baselineRequest).ConfigureAwait(false);
            }
            else
            {
                await baselineManager.InstallBaselinesAsync(baselineRequest).ConfigureAwait(false);
                await admxProfileManager.InstallAdmxProfilesAsync(savedProfiles).ConfigureAwait(false);
            }

            // Runs for both orders, and only after both baselines and profiles have been applied.
            await baselineManager.PerformPostInstallationActionsAsync(baselineRequest).ConfigureAwait(false);
        }

        private async Task<Dictionary<Guid, ExecutionResult>> HandleProfilesInstallationAsync(
            IEnumerable<AdmxDduiProfileEntity> profileEntities)
        {
            // Built with the default reapply value of true, and shared by both payload paths
            // below.
            var baselineConfiguration = await GetBaselineConfigurationAsync().ConfigureAwait(false);
            var applyOrder = await policyApplyOrderHelper.GetApplyPolicyOrderAsync().ConfigureAwait(false);
            logger.LogDebug("Policy apply order is set to {ApplyOrder}.", applyOrder);
            // Currently we will attempt to retrieve only the current baselines.
            // If it's required to revert all the baselines (during ADMX profile remove), we will download the payload again
            if (await baselineHelper.IsBaselineDeliveryViaDsmSupported().ConfigureAwait(false))
            {
                var canApplyBaselines = false;
                // On this path only the baselines already on the device are requested; a failed
                // prepare or backup does not abort, it only skips applying baselines later.
                var baselineRequest = await baselinePayloadHelper.GetBaselineRequestForExistingBaselinesAsync(baselineConfiguration)
                    .ConfigureAwait(false);
                if (await PrepareAndBackupBaselineAsync(baselineRequest).ConfigureAwait(false))
                {
                    canApplyBaselines = true;
                }

                // The revert decision is based on the incoming profiles; when it is needed, every
                // saved profile is reverted before all of them are installed again.
                if (await admxProfileManager.IsRevertRequired(profileEntities).ConfigureAwait(false))
                {
                    admxProfileManager.RevertAllAdmxProfiles();
                }

                // The new entities come first and the saved profiles follow. Concat is lazy, so
                // the combined sequence is only enumerated when the profile manager installs it,
                // and duplicates are not removed here.
                var profilesToApply = profileEntities.Concat(await admxProfileManager.GetAdmxProfilesAsync().ConfigureAwait(false));
                return await ApplyProfilesAndBaselines(applyOrder, profilesToApply, baselineRequest, canApplyBaselines)
                    .ConfigureAwait(false);
            }

            // attempt to get local payload
            var request = await baselinePayloadHelper.GetBaselineRequestAsync(baselineConfiguration, true).ConfigureAwait(false);
            // A null request counts as not tampered, so the payload is not fetched again in that
            // case.
            var isBaselineZipTampered = request != null && request.IsBaselineZipTampered;
            if (isBaselineZipTampered)
            {
                logger.LogDebug(
                    "Tampering detected during ADMX profile Install. Downloading baseline payload again.");
                // Per the log message, this call with false fetches the payload again instead of
                // reading the local copy that failed the tamper check.
                request = await baselinePayloadHelper.GetBaselineRequestAsync(baselineConfiguration, false)
                    .ConfigureAwait(false);
                if (request == null)
                {
                    logger.LogError(
                        "Failed to retrieve baseline request after tampering detected. Aborting ADMX profile installation.");
                    // The exception reaches InstallAdmxProfilesAsync, which logs it, rethrows it
                    // and still releases the lock.
                    throw new InvalidOperationException("Failed to retrieve baseline request after tampering was detected.");
                }
            }

            var canApplyLocalBaselines = await PrepareAndBackupBaselineAsync(request).ConfigureAwait(false);
            // Check if baseline revert is required due to policy order and tampering
            var isBaselineRevertRequired = isBaselineZipTampered && canApplyLocalBaselines &&
                                           baselineManager.IsRevertRequired(request);
            var isProfileRevertRequired = await admxProfileManager.IsRevertRequired(profileEntities).ConfigureAwait(false);

            // The two reverts exclude each other: when RevertAll runs, RevertAllAdmxProfiles is
            // skipped even if isProfileRevertRequired is true.
            if (isBaselineRevertRequired)
            {
                logger.LogDebug(
                    "Reverting all baselines and profiles as per the policy order during ADMX profile installation.");
                baselineManager.RevertAll(request);
            }
            else if (isProfileRevertRequired)
            {
                // Revert all profiles if required
                admxProfileManager.RevertAllAdmxProfiles();
            }

            // Read after the revert, and added after the incoming entities in the install
            // sequence.
            var existingProfiles = await admxProfileManager.GetAdmxProfilesAsync().ConfigureAwait(false);
            var allProfiles = profileEntities.Concat(existingProfiles);
            return await ApplyProfilesAndBaselines(applyOrder, allProfiles,
                request, canApplyLocalBaselines).ConfigureAwait(false);
        }

        /// <summary>
        /// Applies policies in the configured order. With ProfilesFirst it installs profiles, then
        /// baselines, then runs post actions; in any other order it installs baselines, then
        /// profiles, then runs post actions. Exactly one of the two profile branches runs, so the
        /// results always come from a single profile install.
        /// </summary>
        private async Task<Dictionary<Guid, ExecutionResult>> ApplyProfilesAndBaselines(PolicyApplyOrder applyOrder,
            IEnumerable<AdmxDduiProfileEntity> allProfiles, BaselineRequest baselineRequest,
            bool canApplyBaselines)
        {
            var executionResults = new Dictionary<Guid, ExecutionResult>();
            if (applyOrder == PolicyApplyOrder.ProfilesFirst)
            {
                executionResults = await admxProfileManager.InstallAdmxProfilesAsync(allProfiles)
                    .ConfigureAwait(false);
            }

            // When the prepare or backup failed, both the baseline install and the
            // post-installation actions are skipped, while the profiles are still applied.
            if (canApplyBaselines)
            {
                await baselineManager.InstallBaselinesAsync(baselineRequest).ConfigureAwait(false);
            }

            if (applyOrder != PolicyApplyOrder.ProfilesFirst)
            {
                executionResults = await admxProfileManager.InstallAdmxProfilesAsync(allProfiles)
                    .ConfigureAwait(false);
            }

            if (canApplyBaselines)
            {
                await baselineManager.PerformPostInstallationActionsAsync(baselineRequest)
                    .ConfigureAwait(false);
            }

            return executionResults;
        }

        private async Task<ExecutionResult> HandleAdmxProfileRemovalAsync(string profileGroupId)
        {
            var baselineConfiguration = await GetBaselineConfigurationAsync().ConfigureAwait(false);
            // The list from GetFilteredAdmxProfilesAsync for the given group is what gets
            // reapplied after every profile has been reverted.
            var savedProfiles = await admxProfileManager.GetFilteredAdmxProfilesAsync(profileGroupId).ConfigureAwait(false);
            var applyOrder = await policyApplyOrderHelper.GetApplyPolicyOrderAsync().ConfigureAwait(false);
            logger.LogDebug("Policy apply order is set to {ApplyOrder}.", applyOrder);

            // Currently we will attempt to retrieve only the current baselines.
            // If it's required to revert all the baselines (during ADMX profile remove), we will download the payload again

            if (await baselineHelper.IsBaselineDeliveryViaDsmSupported().ConfigureAwait(false))
            {
                var baselineRequest = await baselinePayloadHelper.GetBaselineRequestForExistingBaselinesAsync(baselineConfiguration)
                    .ConfigureAwait(false);
                var canApplyBaselines = await PrepareAndBackupBaselineAsync(baselineRequest)
                    .ConfigureAwait(false);
                // The success status depends only on this revert result; the results returned by
                // the reapply below are discarded.
                var isReverted = admxProfileManager.RevertAllAdmxProfiles();
                // Re-apply baselines and profiles
                await ApplyProfilesAndBaselines(applyOrder,
                    savedProfiles, baselineRequest, canApplyBaselines).ConfigureAwait(false);
                logger.LogDebug(
                    "Successfully uninstalled Admx profile and reinstalled profiles and baselines");

                return new ExecutionResult
                {
                    ExecutionStatus = isReverted
                        ? ExecutionStatus.REMEDIATION_SUCCESS
                        : ExecutionStatus.REMEDIATION_FAILED
                };
            }

            // attempt to get local payload
            var request = await baselinePayloadHelper.GetBaselineRequestAsync(baselineConfiguration, true).ConfigureAwait(false);
            // As on the install path, a null request counts as not tampered.
            var isBaselineZipTampered = request != null && request.IsBaselineZipTampered;
            if (isBaselineZipTampered)
            {
                logger.LogDebug(
                    "Tampering detected during ADMX profile uninstall. Downloading baseline payload again.");
                request = await baselinePayloadHelper.GetBaselineRequestAsync(baselineConfiguration, false)
                    .ConfigureAwait(false);
                // Unlike the install path, a failed download here returns a failed result instead
                // of throwing.
                if (request == null)
                {
                    logger.LogError(
                        "Failed to retrieve baseline request after tampering detected. Aborting ADMX profile uninstallation.");
                    return new ExecutionResult
                    {
                        ExecutionStatus = ExecutionStatus.REMEDIATION_FAILED
                    };
                }
            }

            var canApplyLocalBaselines = await PrepareAndBackupBaselineAsync(request).ConfigureAwait(false);
            bool isRevertRequired;
            // Check if baseline revert is required due to policy order and tampering
            if (isBaselineZipTampered && canApplyLocalBaselines && baselineManager.IsRevertRequired(request))
            {
                logger.LogDebug(
                    "Reverting all baselines and profiles as per the policy order during ADMX profile uninstall.");
                baselineManager.RevertAll(request);
                // The result of RevertAll is not checked, so this branch always reports success.
                isRevertRequired = true;
            }
            else
            {
                // Revert all profiles without reverting baselines
                isRevertRequired = admxProfileManager.RevertAllAdmxProfiles();
            }

            // Re-apply baselines and profiles
            await ApplyProfilesAndBaselines(applyOrder,
                savedProfiles, request, canApplyLocalBaselines).ConfigureAwait(false);
            logger.LogDebug(
                "Successfully uninstalled Admx profile and reinstalled profiles and baselines");

            return new ExecutionResult
            {
                ExecutionStatus = isRevertRequired
                    ? ExecutionStatus.REMEDIATION_SUCCESS
                    : ExecutionStatus.REMEDIATION_FAILED
            };
        }

        /// <summary>
        /// Both callers rely on the default reapply value of true. The constructor is given six
        /// false flags, and only the three properties below are set from live values.
        /// </summary>
        private async Task<BaselineConfiguration> GetBaselineConfigurationAsync(bool reapply = true)
        {
            // The two session checks are awaited one after the other, and both results are stored
            // in the returned configuration.
            var isBaselineNoUserFeatureEnabled = await baselineHelper.CanApplyBaselinesWithNoUserSessionAsync().ConfigureAwait(false);
            var isActiveUserSession = await baselineHelper.IsActiveUserSessionAsync().ConfigureAwait(false);
            return new BaselineConfiguration(false, false, false, false, false, false)
            {
                Reapply = reapply,
                IsActiveUserSession = isActiveUserSession,
                IsBaselineNoUserFeatureEnabled = isBaselineNoUserFeatureEnabled
            };
        }

        /// <summary>
        /// Master backups are created only when the prepare step reports the request as valid. The
        /// result is true only when both steps succeed; for example, a valid request whose backup
        /// fails returns false, and callers then skip applying baselines.
        /// </summary>
        private async Task<bool> PrepareAndBackupBaselineAsync(BaselineRequest baselineRequest)
        {
            var isBaselineRequestValid = await baselineManager.PrepareBaselineRequestAsync(baselineRequest)
                .ConfigureAwait(false);
            if (isBaselineRequestValid)
            {
                isBaselineRequestValid = await baselineManager.CreateMasterBackUpsAsync(baselineRequest)
                    .ConfigureAwait(false);
            }

            return isBaselineRequestValid;
        }
        #endregion
    }
}
