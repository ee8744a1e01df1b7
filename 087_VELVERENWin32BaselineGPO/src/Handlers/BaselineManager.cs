/*
 * Coordinates applying, reverting and removing Windows security baselines on a device, splitting
 * each baseline between LGPO-based policies (handled by the LGPO executor) and other policy files
 * (handled by the non-LGPO executor). A run is carried through several public steps on one
 * instance. PrepareBaselineRequestAsync resets the per-run state and turns tracked baselines that
 * no longer appear in the request into deleted entries. Then come master backups, an optional full
 * revert, deletion and application of baselines, and finally status upload and a toast
 * notification. Results from these steps collect in isBaselineApplied and the inherited baselines
 * list, which PerformPostInstallationActionsAsync reads at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using VELVEREN.Win32.BaselineGPO.Interface;
using VELVEREN.Win32.BaselineGPO.Model;
using Core.Model;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.RegistryManager;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Microsoft.Extensions.Logging;

namespace VELVEREN.Win32.BaselineGPO.Handlers
{
    /// <summary>
    /// Per-run results are kept in instance fields rather than passed between steps, so every step
    /// of one run must use the same instance, and the next run's PrepareBaselineRequestAsync
    /// discards them.
    /// </summary>
    public class BaselineManager : BaselineHandler, IBaselineManager
    {
        /// <summary>
        /// Notification keys passed to the toast service; the pending-logout key is picked only
        /// when stored statuses show a pending logout and no pending reboot.
        /// </summary>
        private const string BaselineNotificationKey = "BaselineNotification";
        private const string BaselineNotificationForPendingLogoutKey = "BaselineNotificationForPendingLogout";
        /// <summary>
        /// Set when any baseline is deleted or successfully applied during the current run; a false
        /// value suppresses the toast.
        /// </summary>
        private bool isBaselineApplied = false;
        private readonly CommandExecutor.Interface.INonLgpoExecutor nonLgpo;
        private readonly CommandExecutor.Interface.ILgpoCommandExecutor lgpo;
        private readonly IBaselineNotificationService baselineNotificationService;
        private readonly ILogger<BaselineManager> logger;

        public BaselineManager(ILogger<BaselineManager> logger, IFileSystemWrapper fileSystemWrapper, IHelper helper, IRegistryManager registryManager, IBaselineSampleV2Reporter baselineSampleV2Reporter, IBaselineHelper baselineHelper, IBaselineStatusService baselineStatusService, Core.Provider.ISampleSchedulerProvider sampleSchedulerProvider, CommandExecutor.Interface.INonLgpoExecutor nonLgpoExecutor, CommandExecutor.Interface.ILgpoCommandExecutor lgpoExecutor, IBaselineNotificationService baselineNotificationService)
            : base(logger, fileSystemWrapper, helper, registryManager, baselineSampleV2Reporter, baselineHelper, baselineStatusService, sampleSchedulerProvider)
        {
            this.logger = logger;
            this.nonLgpo = nonLgpoExecutor;
            this.lgpo = lgpoExecutor;
            this.baselineNotificationService = baselineNotificationService;
            // Starts empty; DeleteMarkedBaselinesAsync, the backup-failure path and
            // UpdateFailureStatusToApiAsync add entries, and the list is uploaded after
            // installation.
            this.baselines = new List<Baseline>();
        }

        public override Task HandleRequestAsync(BaselineRequest request)
        {
            throw new NotImplementedException("This method is not implemented in BaselineManager. Use PrepareBaselineRequestAsync instead.");
        }

        public async Task<bool> PrepareBaselineRequestAsync(BaselineRequest request)
        {
            try
            {
                // Because of the null-conditional operators, the early exit happens only when the
                // request is null or both lists exist and are empty. For example, with Baselines
                // null and BaselineStatusModels empty, null == 0 is false, so processing
                // continues.
                if (request == null || (request.Baselines?.Count == 0 && request.BaselineStatusModels?.Count == 0))
                {
                    logger.LogInformation("No baselines to process.");
                    return false;
                }

                // Clearing here keeps results of an earlier run out of this run's upload and toast
                // decision.
                isBaselineApplied = false;
                this.baselines.Clear();

                logger.LogInformation("Entering BaselineManager. Reapply: {Reapply}, ForceReapply: {ForceReapply}, IsActiveUserSession: {IsActiveUserSession}, OnlyApplyUserSession: {OnlyApplyUserSession}",
                    request.Configuration.Reapply, request.Configuration.ForceReapply, request.Configuration.IsActiveUserSession, request.Configuration.OnlyApplyUserSession);

                // An LGPO failure does not stop preparation: LgpoCheckAsync has already recorded
                // failure statuses for LGPO baselines, and ApplyBaselineAsync later skips LGPO
                // baselines while LgpoStatus.IsValid is false.
                var lgpoSuccess = await LgpoCheckAsync(request).ConfigureAwait(false);
                if (!lgpoSuccess)
                {
                    logger.LogError("LGPO check failed. Lgpo Baselines will not be installed. Proceeding to install non-lgpo baselines");
                }

                // Must run before revert and install decisions, because IsRevertRequired and
                // DeleteMarkedBaselinesAsync act on the deleted entries this call appends to
                // request.Baselines.
                await UpdateBaselineWithDeletedStatusAsync(request, request.BaselineStatusModels).ConfigureAwait(false);
                // Update the last applied date
                UpdateLastAppliedDate(request.Baselines, request.BaselineStatusModels);
                // Update the reapply variable
                UpdateReapplyStatus(request, true);

                // True means only that no exception occurred, even when the LGPO check failed; any
                // exception in the steps above ends up returning false.
                return true;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "An error occurred while preparing the baseline request.");
            }

            return false;
        }

        public async Task<bool> CreateMasterBackUpsAsync(BaselineRequest request)
        {
            if (request == null || request.Baselines == null || request.Baselines.Count == 0)
            {
                logger.LogWarning("Request or baselines are null. Skipping backup creation.");
                return false;
            }

            logger.LogDebug("Taking master backup if not taken already");

            // A failed LGPO master backup aborts only when LGPO is required for this request.
            // Example: IsRequired false and the backup returns false, so the condition is false
            // and execution moves on to the non-LGPO backup.
            if (!await lgpo.CreateLgpoMasterBackupAsync(request.Configuration.IsActiveUserSession, request.LgpoStatus.IsValid).ConfigureAwait(false) && request.LgpoStatus.IsRequired)
            {
                logger.LogError("Failed to execute the LGPO back up command");
                await UpdateFailureStatusToApiAsync(request, "Failed to take backup", ErrorCodes.BackupFailed).ConfigureAwait(false);
                return false;
            }

            // A failed non-LGPO backup always aborts, but UpdateFailureStatusToApiAsync marks only
            // LGPO baselines as failed.
            if (!nonLgpo.BackupPolicies())
            {
                await UpdateFailureStatusToApiAsync(request, "Failed to take backup of Ini/Csv", ErrorCodes.BackupFailed).ConfigureAwait(false);
                logger.LogError("Failed to execute the back up of Ini/Csv");
                return false;
            }

            return true;
        }

        public bool IsRevertRequired(BaselineRequest request)
        {
            // Checks run in order and the first match wins; Reapply alone is not enough, the
            // device must also have reapply configured and the request must carry a baseline list.
            if (request.Configuration.Reapply && IsReapplyConfigured() && request.Baselines != null)
            {
                logger.LogDebug("Reapply is configured on device. Revert needed.");
                return true;
            }

            if (request.Configuration.ForceReapply)
            {
                logger.LogDebug("Force reapply is enabled. Revert needed.");
                return true;
            }

            // This includes the deleted entries appended during preparation, so removing a
            // baseline from the request forces a revert.
            if (request.Baselines?.Any(baseline => baseline.IsDeleted) == true)
            {
                logger.LogDebug("Deleted baseline available. Revert needed");
                return true;
            }
            // Skip Revert if BaselineTransformation Session and is baseline version changed since we dont want to remove files
            else if (!request.Configuration.OnlyApplyUserSession && IsBaselineVersionChanged(request.Baselines, request.BaselineStatusModels))
            {
                logger.LogDebug("Baseline Version changed. Revert needed.");
                return true;
            }
            //In a scenario where user logs out and restarts device without user session and version changes when LGPO policies are applied. Revert and install needed to remove and update the files.
            else if (request.Configuration.OnlyApplyUserSession && HasBaselineVersionChangedInNoUserSession(request.Baselines, request.BaselineStatusModels))
            {
                logger.LogDebug("Baseline Version changed in no user session. Revert needed.");
                return true;
            }

            return false;
        }

        public void RevertAll(BaselineRequest request)
        {
            var configuration = request.Configuration;

            // LGPO policies are reverted only when LGPO is both required and valid. The local
            // group policy is reset and refreshed before the master backup taken in
            // CreateMasterBackUpsAsync is restored.
            if (request.LgpoStatus.IsRequired && request.LgpoStatus.IsValid)
            {
                logger.LogDebug("Reverting LGPO-based policies, force gpupdate.");
                ResetWindowsLocalGroupPolicy(configuration.OnlyApplyUserSession);
                ExecuteGroupPolicyUpdate();
                lgpo.RestoreLgpoMasterBackup(configuration);
            }

            // The secedit database files are removed only in full runs; user-only session runs
            // leave them in place.
            if (!configuration.OnlyApplyUserSession)
            {
                logger.LogDebug("Start deleting secedit DB");
                DeleteSecEditDatabase();
                DeleteSecEditDatabaseFromSysnative();
            }

            logger.LogDebug("Start deleting admx, inf, csv policies and reverting to master backups");
            // Non-LGPO policies are restored on every revert, whatever the LGPO status.
            nonLgpo.RestorePolicies(configuration.IsActiveUserSession, configuration.OnlyApplyUserSession);
            logger.LogDebug("Revert all completed.");
        }

        public async Task UninstallBaselinesAsync()
        {
            logger.LogDebug("Uninstalling all baselines");
            var baselineFolder = Path.Combine(helper.AgentBinaryPath, "Baseline");
            var isActiveUserSession = await baselineHelper.IsActiveUserSessionAsync().ConfigureAwait(false);
            // Removal uses a locally built configuration with every flag false apart from the
            // detected session state, so it does not depend on any request.
            var configuration = new BaselineConfiguration(false, false, false, false, false, false) { IsActiveUserSession = isActiveUserSession, OnlyApplyUserSession = false };
            // Without the Baseline folder nothing is reverted at all, including policies and the
            // secedit database.
            if (!fileSystemWrapper.IsDirectoryExists(baselineFolder))
            {
                return;
            }

            DeleteSecEditDatabase();
            DeleteSecEditDatabaseFromSysnative();
            ResetWindowsLocalGroupPolicy(configuration.OnlyApplyUserSession);
            ExecuteGroupPolicyUpdate();
            nonLgpo.RestorePolicies(configuration.IsActiveUserSession, configuration.OnlyApplyUserSession);
            // The LGPO master backup is restored only when the LGPO binary validates; the first
            // tuple item is used as the validity flag.
            if (lgpo.ValidateLgpo(helper.GetLGPOPath()).Item1)
            {
                lgpo.RestoreLgpoMasterBackup(configuration);
            }

            // The Baseline folder is deleted recursively only after all reverts have run.
            fileSystemWrapper.DeleteDirectory(baselineFolder, true);
        }

        public async Task InstallBaselinesAsync(BaselineRequest request)
        {
            if (request == null || request.Baselines == null || request.Baselines.Count == 0)
            {
                return;
            }

            // Deletions are recorded before applies, so both kinds of result end up in the same
            // list for the later upload.
            await DeleteMarkedBaselinesAsync(request).ConfigureAwait(false);
            await ApplyBaselineAsync(request, request.BaselineStatusModels).ConfigureAwait(false);
        }

        public async Task PerformPostInstallationActionsAsync(BaselineRequest request)
        {
            // Uploads the results gathered in this.baselines during this run, then clears the
            // working folders.
            await UploadBaselineStatusToApiAsync(request, this.baselines).ConfigureAwait(false);
            await ClearFoldersAsync(request).ConfigureAwait(false);

            // A toast is a candidate only if something changed in this run and the run is not a
            // plain reapply. Example: Reapply true and ForceReapply false gives false; with
            // ForceReapply true the toast is still possible.
            var canLogToast = isBaselineApplied && (!request.Configuration.Reapply || request.Configuration.ForceReapply);

            if (canLogToast)
            {
                // This call also stores the new hash when it differs, so a later run with
                // identical statuses produces no second toast.
                canLogToast = await HasBaselineAppliedStatusChangedAsync().ConfigureAwait(false);
            }

            if (canLogToast)
            {
                var key = await GetBaselineNotificationKeyAsync().ConfigureAwait(false);
                await baselineNotificationService.ShowBaselineToastAsync(key).ConfigureAwait(false);
            }
        }

        private Task ClearFoldersAsync(BaselineRequest request)
        {
            return nonLgpo.ClearFoldersAsync(request);
        }

        private async Task<bool> HasBaselineAppliedStatusChangedAsync()
        {
            try
            {
                var previousHash = await baselineHelper.GetAppliedStatusHashAsync().ConfigureAwait(false);
                var newHash = await baselineHelper.ComputeBaselineStatusHashAsync().ConfigureAwait(false);

                // Ordinal comparison; a missing previous hash against a computed new one counts as
                // changed.
                bool hashChanged = !string.Equals(previousHash, newHash, StringComparison.Ordinal);

                logger.LogDebug("Baseline status hash has changed: {HasChanged}, Prev : {PrevHash}", hashChanged, previousHash);

                if (hashChanged)
                {
                    await baselineHelper.SaveAppliedStatusHashAsync(newHash).ConfigureAwait(false);
                }

                return hashChanged;
            }
            catch (Exception ex)
            {
                // On any error the toast is suppressed rather than the run failing.
                logger.LogError(ex, "Error while checking baseline applied status change.");
                return false;
            }
        }

        private async Task DeleteMarkedBaselinesAsync(BaselineRequest request)
        {
            var filteredBaselines = request.Baselines.Where(baseline => baseline.IsDeleted).ToList();
            if (!filteredBaselines.Any())
            {
                return;
            }

            // The device UUID is fetched once, and only when at least one baseline is marked
            // deleted.
            var uuid = await baselineHelper.GetDeviceUUIDAsync().ConfigureAwait(false);

            // Set before any status is saved, so a failed save further down still leaves the toast
            // path open.
            this.isBaselineApplied = true;
            foreach (var baseline in filteredBaselines)
            {
                logger.LogDebug("Deleting the Baseline {Name}", baseline.Name);

                this.baselines.Add(new Baseline
                {
                    BaselineUuid = baseline.BaselineUuid,
                    Status = (int)Status.CONFIRMED_REMOVAL,
                    BaselineVersion = baseline.Version,
                    BaselineName = baseline.Name,
                    DeviceUUID = uuid,
                });

                logger.LogInformation("Saving the deleted baseline {Name} to database", baseline.Name);
                // Confirmed removals are saved with error code 0 and an empty message.
                await this.baselineStatusService.SaveStatusAsync(baseline, Status.CONFIRMED_REMOVAL, request.Configuration.IsActiveUserSession, request.Configuration.IsBaselineViaDsmFeatureEnabled, 0, "").ConfigureAwait(false);
            }
        }

        private async Task ApplyBaselineAsync(BaselineRequest request, List<BaselineStatusModel> baselineStatusModels)
        {
            var targetFolder = Path.Combine(helper.AgentBinaryPath, "Baseline");
            // Deleted baselines were handled by DeleteMarkedBaselinesAsync, and baselines with
            // prerequisite errors are never applied here.
            foreach (var baseline in request.Baselines.Where(b => !b.IsDeleted && !b.HasPrerequisiteError))
            {
                // With an invalid LGPO binary, an LGPO baseline's extracted folder is deleted and
                // the loop moves to the next baseline without recording a status here.
                if (lgpo.IsLgpoRequired(baseline.BaselineTemplateType) && !request.LgpoStatus.IsValid)
                {
                    logger.LogError("Skipping lgpo Baseline {BaselineName} since lgpo.exe is invalid. Proceed to apply next baseline.", baseline.Name);
                    fileSystemWrapper.DeleteDirectory(Path.Combine(targetFolder, baseline.BaselineUuid.ToString()), true, false);
                    continue;
                }

                var backupFolder = Path.Combine(targetFolder, $"{baseline.BaselineUuid}_backup");

                logger.LogInformation("Attempting to apply the baseline {Name}", baseline.Name);

                // A failed intermediate backup ends the whole loop, so the remaining baselines in
                // the request are not attempted; the failure status is recorded inside the backup
                // method.
                if (!await CreateBaselineFolderandIntermediateBackUpAsync(baseline, request, backupFolder).ConfigureAwait(false))
                {
                    return;
                }

                try
                {
                    // A baseline can carry both LGPO content and metadata; it counts as applied if
                    // either path reports success.
                    bool isLgpoBaselineApplied = false;
                    bool isNonLgpoBaselineApplied = false;
                    var baselineStatusModel = baselineStatusModels.FirstOrDefault(b => b.BaselineId == baseline.BaselineUuid);

                    if (lgpo.IsLgpoRequired(baseline.BaselineTemplateType))
                    {
                        // Returns true whenever ApplyLgpoBaseline returns normally, so LGPO
                        // failures reach this method only as exceptions handled in the catch
                        // block.
                        isLgpoBaselineApplied = HandleLgpoBaselineAsync(baseline, request, targetFolder);
                    }

                    if (baseline.MetadataCollection?.Any() == true)
                    {
                        isNonLgpoBaselineApplied = HandleNonLgpoBaselineAsync(baseline, baselineStatusModel, request.Configuration);
                    }

                    // If neither path applies anything, no status is saved and isBaselineApplied
                    // is left unchanged.
                    if (isLgpoBaselineApplied || isNonLgpoBaselineApplied)
                    {
                        await SaveSuccessStatusAsync(baseline, baselineStatusModel, request.Configuration).ConfigureAwait(false);
                        isBaselineApplied = true;
                    }
                }
                catch (Exception exception)
                {
                    logger.LogError(exception, "Exception occurred while applying baseline {BaselineUuid}.", baseline.BaselineUuid);
                    // The failure is saved first; a restore attempt from the intermediate backup
                    // follows, and restore errors are only logged so the loop continues with the
                    // next baseline.
                    await SaveFailureStatusAsync(baseline, request.Configuration.IsActiveUserSession, request.Configuration.IsBaselineViaDsmFeatureEnabled, exception).ConfigureAwait(false);
                    try
                    {
                        RestoreIntermediateBackUp(baseline, request, backupFolder);
                    }
                    catch (Exception restoreException)
                    {
                        logger.LogError(restoreException, "Exception occurred while restoring the intermediate backup of baseline {BaselineUuid}.", baseline.BaselineUuid);
                    }
                }
                finally
                {
                    // clean up for the current iteration.
                    fileSystemWrapper.DeleteDirectory(Path.Combine(targetFolder, baseline.BaselineUuid.ToString()), true, false);
                }
            }
        }

        /// <summary>
        /// Runs synchronously despite the Async suffix.
        /// </summary>
        private bool HandleLgpoBaselineAsync(PayloadResult baseline, BaselineRequest request, string targetFolder)
        {
            var baselinePath = Path.Combine(targetFolder, baseline.BaselineUuid.ToString());
            lgpo.ApplyLgpoBaseline(baselinePath, request.Configuration);
            logger.LogInformation("LGPO Baseline {BaselineUuid} applied.", baseline.BaselineUuid);
            return true;
        }

        private bool HandleNonLgpoBaselineAsync(PayloadResult baseline, BaselineStatusModel baselineStatusModel, BaselineConfiguration baselineConfig)
        {
            // Without an active user session, a baseline with no machine policies has nothing
            // applicable now and counts as installed when it is new, previously removed, or newer
            // than the stored version. Example: stored version 3 and payload version 4 gives true;
            // 4 against 4 falls through to the checks below.
            if (!baselineConfig.IsActiveUserSession && !baseline.HasMachinePolicies)
            {
                if (baselineStatusModel == null || baselineStatusModel.Status == Status.CONFIRMED_REMOVAL ||
                    baseline.Version > baselineStatusModel.BaselineVersion)
                {
                    logger.LogDebug("Marking baseline:{BaselineUUID} as installed as it does not contain machine policies and there is no active user session.", baseline.BaselineUuid);
                    return true;
                }
            }

            // In a user-only session, a baseline without user policies has nothing to apply and
            // counts as installed.
            if (baselineConfig.OnlyApplyUserSession && !baseline.HasUserPolicies)
            {
                logger.LogDebug("Marking baseline:{BaselineUUID} as installed as it does not contain user policies and we are only applying user-only session).", baseline.BaselineUuid);
                return true;
            }

            if (nonLgpo.ApplyNonLgpo(baseline, baselineConfig.IsActiveUserSession, baselineConfig.OnlyApplyUserSession))
            {
                logger.LogInformation("Baseline {BaselineUuid} is successfully applied.", baseline.BaselineUuid);
                return true;
            }

            return false;
        }

        private async Task<bool> CreateBaselineFolderandIntermediateBackUpAsync(PayloadResult baseline, BaselineRequest baselineRequest, string backupFolder)
        {
            // The backup folder is emptied and recreated on every attempt, so a stale backup from
            // an earlier attempt is never restored.
            fileSystemWrapper.DeleteDirectory(backupFolder, true, false);
            fileSystemWrapper.CreateDirectory(backupFolder);
            logger.LogInformation("Backup folder created before applying baseline: {BackupFolder} {BaselineName}", backupFolder, baseline.Name);

            bool isBackUpSuccessful = true;

            // The LGPO backup is taken only under the same condition RestoreIntermediateBackUp
            // uses for restoring it.
            if (lgpo.IsLgpoRequired(baseline.BaselineTemplateType) && baselineRequest.LgpoStatus.IsValid)
            {
                isBackUpSuccessful = lgpo.BackupLocalGroupPolicy(helper.GetLGPOPath(), backupFolder);

                // Move scoped lgpo's to scope independent folders if agent is not in user session
                if (!baselineRequest.Configuration.IsActiveUserSession)
                {
                    foreach (var items in fileSystemWrapper.GetDirectories(backupFolder))
                    {
                        lgpo.ConvertToScopedOnlyLgpoFolder(items, false);
                    }
                }
            }


            // Using &= runs the non-LGPO backup even after an LGPO backup failure, and a failure
            // in either makes the result false. Example: LGPO true and non-LGPO false gives false.
            isBackUpSuccessful &= nonLgpo.CreateIntermediateBackUp(baseline);
            if (!isBackUpSuccessful)
            {
                var errorMessage = "Failed to take backup to " + backupFolder;
                // Error code 1007 is recorded both in the upload list and in the status store, and
                // the scheduler hash is reset.
                await AddToBaselineListAsync(baseline, Status.Failed, 1007, errorMessage).ConfigureAwait(false);
                await this.baselineStatusService.SaveStatusAsync(baseline, Status.Failed, baselineRequest.Configuration.IsActiveUserSession, baselineRequest.Configuration.IsBaselineViaDsmFeatureEnabled, 1007, errorMessage).ConfigureAwait(false);
                await ResetHashInSampleSchedulerAsync().ConfigureAwait(false);
            }

            return isBackUpSuccessful;
        }

        private void RestoreIntermediateBackUp(PayloadResult baseline, BaselineRequest request, string backupFolder)
        {
            // Restores the LGPO backup only when CreateBaselineFolderandIntermediateBackUpAsync
            // would have taken one.
            if (lgpo.IsLgpoRequired(baseline.BaselineTemplateType) && request.LgpoStatus.IsValid)
            {
                lgpo.RestoreLocalGroupPolicy(backupFolder, request.Configuration);
            }

            nonLgpo.RestoreIntermediateBackUp(baseline);
        }

        /// <summary>
        /// Adds the removed baseline to a list to revert the resources.
        /// </summary>
        private async Task<List<PayloadResult>> UpdateBaselineWithDeletedStatusAsync(BaselineRequest request, List<BaselineStatusModel> baselineStatusModels)
        {
            // With no tracked statuses there is nothing to compare against, and the request is
            // returned unchanged.
            if (baselineStatusModels == null)
            {
                return request.Baselines;
            }

            var isChangeFound = false;

            foreach (var baselineStatus in baselineStatusModels)
            {
                // Computed before the lookup so that a tracked status in a pending or removed
                // state never matches a request baseline and instead falls through to the checks
                // below.
                var isPendingOrRemoved = PendingOrRemovedStatuses.Contains(baselineStatus.Status);

                var existingBaseline = request.Baselines.FirstOrDefault(baseline => baseline.BaselineUuid == baselineStatus.BaselineId && !isPendingOrRemoved);
                if (existingBaseline != null)
                {
                    // A baseline that is both tracked and still in the request stays active.
                    existingBaseline.IsDeleted = false;

                    continue;
                }

                if (isPendingOrRemoved)
                {
                    // Missing values count as true, which makes the skip below apply. Example: a
                    // pending status with InstalledInUserSession null is skipped.
                    var installedInUserSession = baselineStatus.InstalledInUserSession ?? true;
                    var hasMachinePolicies = baselineStatus.HasMachinePolicies ?? true;

                    // A pending or removed status is skipped when it was installed in a user
                    // session, when there is no active session and it has no machine policies, or
                    // when it is a pending install with prerequisite failures.
                    if (installedInUserSession ||
                        (!request.Configuration.IsActiveUserSession && !hasMachinePolicies) ||
                        (baselineStatus.Status == Status.Pending_Install && baselineStatus.HasPrerequisiteFailures))
                    {
                        continue;
                    }
                }

                // Adds a deleted placeholder with empty metadata so the revert check and
                // DeleteMarkedBaselinesAsync treat it as a removal; a tracked active baseline
                // missing from the request reaches this point without the skip checks.
                request.Baselines.Add(new PayloadResult
                {
                    BaselineUuid = baselineStatus.BaselineId,
                    Name = baselineStatus.BaselineName,
                    IsDeleted = true,
                    MetadataCollection = new List<Metadata>(),
                    Version = baselineStatus.BaselineVersion,
                    HasMachinePolicies = baselineStatus.HasMachinePolicies ?? true,
                    HasUserPolicies = baselineStatus.HasUserPolicies ?? true,
                });

                logger.LogDebug("BaselineManager: Updates the deleted status of the Baseline {BaselineUUID}, {Name}", baselineStatus.BaselineId, baselineStatus.BaselineName);
                isChangeFound = true;
            }

            // The scheduler hash is reset once per call, and only if at least one placeholder was
            // added.
            if (isChangeFound)
            {
                await ResetHashInSampleSchedulerAsync().ConfigureAwait(false);
            }

            return request.Baselines;
        }

        private async Task UpdateFailureStatusToApiAsync(BaselineRequest request, string errorMessage, ErrorCodes errorCode)
        {
            if (request.Baselines == null)
            {
                return;
            }

            // The hash is reset before any failure is recorded.
            await ResetHashInSampleSchedulerAsync().ConfigureAwait(false);

            foreach (var payload in request.Baselines)
            {
                //Failing the baseline will impact the rest of the GPO, hence fail only if it is an LGPO baseline
                if (lgpo.IsLgpoRequired(payload.BaselineTemplateType))
                {
                    await this.AddToBaselineListAsync(payload, Status.Failed, (int)errorCode, errorMessage).ConfigureAwait(false);
                }
            }

            // Both the accumulated result list and the full request list are passed, including the
            // non-LGPO baselines that were not marked failed.
            await this.baselineStatusService.SaveBaselineStatusesAsync(this.baselines, request.Baselines, request.Configuration.IsActiveUserSession, request.Configuration.IsBaselineViaDsmFeatureEnabled).ConfigureAwait(false);
        }

        private async Task<bool> LgpoCheckAsync(BaselineRequest request)
        {
            // When LGPO is not required, the check passes without looking at validity.
            if (!request.LgpoStatus.IsRequired)
            {
                return true;
            }

            if (!request.LgpoStatus.IsValid)
            {
                logger.LogError("LGPO check failed. Cannot proceed with baseline application.");
                // When IsValid is false, ErrorCode must hold a value; .Value on a null would
                // throw, and PrepareBaselineRequestAsync catches that and returns false.
                await UpdateFailureStatusToApiAsync(request, request.LgpoStatus.ErrorMessage, request.LgpoStatus.ErrorCode.Value).ConfigureAwait(false);
                return false;
            }

            logger.LogInformation("LGPO is required for the request and lgpo is valid");
            return true;
        }

        private async Task<string> GetBaselineNotificationKeyAsync()
        {
            var baselineStatuses = await this.baselineStatusService.GetBaselineStatusesAsync().ConfigureAwait(false);
            // A null status list counts as having no pending states. Example: with both a pending
            // logout and a pending reboot present, the general key is returned.
            var hasPendingLogout = baselineStatuses?.Any(status => status.Status == Status.PENDING_LOGOUT) == true;
            var hasPendingReboot = baselineStatuses?.Any(status => status.Status == Status.Pending_Reboot) == true;

            if (hasPendingLogout && !hasPendingReboot)
            {
                logger.LogDebug("Baseline status is pending logout with no pending reboot. Using pending-logout notification.");
                return BaselineNotificationForPendingLogoutKey;
            }

            return BaselineNotificationKey;
        }
    }
}
