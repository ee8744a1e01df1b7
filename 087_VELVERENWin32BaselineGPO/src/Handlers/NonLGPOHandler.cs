/*
 * Processes the non-LGPO policies of a baseline request as one step of a handler chain.
 * HandleRequestAsync reads the stored baseline statuses, appends deleted entries for stored
 * baselines that must be removed, decides whether to reapply, takes a master backup, restores it
 * when reapplying or removing, records removals, applies the remaining baselines one at a time
 * with a per-baseline backup for rollback, uploads the statuses and clears folders. The
 * isBaselineApplied flag, set by the restore, removal and apply steps, decides whether the request
 * is passed to the successor.
 */
using VELVEREN.Win32.BaselineGPO.CommandExecutor.Interface;
using VELVEREN.Win32.BaselineGPO.Interface;
using VELVEREN.Win32.BaselineGPO.Model;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.RegistryManager;
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VELVEREN.Win32.BaselineGPO.Handlers
{
    public class NonLgpoHandler : BaselineHandler
    {
        private readonly INonLgpoExecutor nonLgpoExecutor;
        private readonly ILgpoCommandExecutor lgpoCommandExecutor;

        private readonly ILogger<NonLgpoHandler> logger;

        /// <summary>
        /// Reset at the start of each request that has a baseline list and set to true by
        /// RestoreBackUp, DeleteBaselineAsync and the success paths of ApplyBaselineAsync; read at
        /// the end of HandleRequestAsync to decide on forwarding.
        /// </summary>
        private bool isBaselineApplied;

        public NonLgpoHandler(
            ILogger<NonLgpoHandler> logger,
            INonLgpoExecutor nonLgpoExecutor,
            IBaselineHelper baselineHelper,
            IHelper helper,
            IRegistryManager registryManager,
            VELVEREN.Win32.Utilities.Wrapper.Abstract.IFileSystemWrapper fileSystemWrapper,
            IBaselineSampleV2Reporter baselineSampleV2Reporter,
            IBaselineStatusService baselineStatusService,
            ISampleSchedulerProvider sampleSchedulerProvider,
            ILgpoCommandExecutor lgpoCommandExecutor)
            : base(logger, fileSystemWrapper, helper, registryManager, baselineSampleV2Reporter, baselineHelper, baselineStatusService, sampleSchedulerProvider)
        {
            this.logger = logger;
            this.nonLgpoExecutor = nonLgpoExecutor;
            this.lgpoCommandExecutor = lgpoCommandExecutor;
            baselines = new List<Baseline>();
        }

        public override async Task HandleRequestAsync(BaselineRequest request)
        {
            // A request without a baseline list ends here with no status change and no forwarding,
            // before the applied flag is even reset.
            if (request.Baselines is null)
            {
                return;
            }

            isBaselineApplied = false;
            logger.LogInformation("Entering baseline non-LGPO handler. Reapply: {Reapply}, ForceReapply: {ForceReapply}, IsActiveUserSession {IsActiveUserSession}, OnlyApplyUserSession: {OnlyApplyUserSession}",
                request.Configuration.Reapply, request.Configuration.ForceReapply, request.Configuration.IsActiveUserSession, request.Configuration.OnlyApplyUserSession);

            var baselineStatuses = await GetRelevantBaselinesAsync(request.Configuration).ConfigureAwait(false);

            // This runs before the count check so that an empty request still proceeds when stored
            // baselines must be removed: with no request baselines and one stored baseline whose
            // status is not in PendingOrRemovedStatuses, that baseline is appended with IsDeleted
            // set and the count becomes 1.
            await UpdateBaselineWithDeletedStatusAsync(request, baselineStatuses).ConfigureAwait(false);

            if (request.Baselines.Count == 0)
            {
                return;
            }

            UpdateLastAppliedDate(request.Baselines, baselineStatuses);

            var shouldReapply = request.Configuration.ForceReapply
                                || IsReapplyScheduled(request)
                                || IsBaselineVersionChanged(request.Baselines, baselineStatuses);

            UpdateReapplyStatus(request, shouldReapply);
            UpdateAppliedStatusOfBaseline(request, baselineStatuses);

            // The master backup must exist before anything is restored or applied; if it fails,
            // failure statuses are saved and uploaded and the thrown exception ends the handler
            // here.
            await ExecuteBackUpAsync(request);

            var canReapplyOrContainDeletedBaseline = shouldReapply || ContainsDeletedBaseline(request);

            // Order matters: the master backup is restored first, then removals are recorded, then
            // the remaining baselines are applied on top, and only then are statuses uploaded and
            // folders cleared.
            RestoreBackUp(request, canReapplyOrContainDeletedBaseline);
            await DeleteBaselineAsync(request).ConfigureAwait(false);
            await ApplyBaselineAsync(request, baselineStatuses).ConfigureAwait(false);
            await UploadBaselineStatusToApiAsync(request, baselines).ConfigureAwait(false);
            await ClearFoldersAsync(request);

            // Forwarding happens only when something was restored, removed or applied, and then
            // only for a first apply or a forced reapply; for example, Reapply true with
            // ForceReapply false never forwards, even after changes.
            if (isBaselineApplied)
            {
                if (!request.Configuration.Reapply || request.Configuration.ForceReapply)
                {
                    logger.LogDebug("NonLGPOHandler: Navigates to notification handler.");
                    await NavigateToSuccessorAsync(request, false);
                }
            }
        }

        /// <summary>
        /// Deleted baselines and those with prerequisite errors are skipped, as are baselines
        /// without a metadata collection, which get no status at all. Each baseline gets its own
        /// intermediate backup first, so a throw during its apply restores that backup before the
        /// next baseline starts; earlier successes stay applied.
        /// </summary>
        private async Task ApplyBaselineAsync(BaselineRequest request, List<BaselineStatusModel> baselineStatusModels)
        {
            var baselinesToProcess = request.Baselines!.Where(baseline => !baseline.IsDeleted && !baseline.HasPrerequisiteError);

            foreach (var baseline in baselinesToProcess)
            {
                CreateIntermediateBackUp(baseline);

                // A null result means the device has no stored status for this baseline, which the
                // first branch below treats like a new install.
                var baselineStatus = baselineStatusModels.Find(baselineItem => baselineItem.BaselineId.Equals(baseline.BaselineUuid));

                if (baseline.MetadataCollection is not null)
                {
                    try
                    {
                        // With no user session, a baseline with only user policies is recorded as
                        // installed when it is new, was removed, or has a newer version, and the
                        // apply call below is skipped.
                        if (!request.Configuration.IsActiveUserSession && !baseline.HasMachinePolicies && (baselineStatus is null || baselineStatus.Status == Status.CONFIRMED_REMOVAL || baseline.Version > baselineStatus.BaselineVersion))
                        {
                            logger.LogDebug("NonLGPOHandler: Marking baseline:{BaselineUUID} as installed as it does not contain machine policies and there is no active user session.", baseline.BaselineUuid);
                            isBaselineApplied = true;
                            await SaveSuccessStatusAsync(baseline, baselineStatus, request.Configuration).ConfigureAwait(false);
                            continue;
                        }
                        else if (request.Configuration.OnlyApplyUserSession && !baseline.HasUserPolicies)
                        {
                            logger.LogDebug("NonLGPOHandler: Marking baseline:{BaselineUUID} as installed as it does not contain user policies and we are only applying missing user policies.", baseline.BaselineUuid);
                            isBaselineApplied = true;
                            await SaveSuccessStatusAsync(baseline, baselineStatus, request.Configuration).ConfigureAwait(false);
                            continue;
                        }

                        // A false result saves no status and restores nothing; only an exception
                        // leads to the failure status and the intermediate-backup restore below.
                        var baselineApplied = nonLgpoExecutor.ApplyNonLgpo(baseline, request.Configuration.IsActiveUserSession, request.Configuration.OnlyApplyUserSession);

                        if (baselineApplied)
                        {
                            logger.LogInformation("Baseline {BaselineUuid} is successfully applied", baseline.BaselineUuid);
                            isBaselineApplied = true;
                            await SaveSuccessStatusAsync(baseline, baselineStatus, request.Configuration).ConfigureAwait(false);
                        }
                    }
                    catch (Exception e)
                    {
                        logger.LogError(e, "Failed to apply the baseline {BaselineUuid}", baseline.BaselineUuid);
                        await SaveFailureStatusAsync(baseline, request.Configuration.IsActiveUserSession, false, e).ConfigureAwait(false);
                        RestoreIntermediateBackUp(baseline);
                    }
                }
            }
        }

        /// <summary>
        /// With no deleted baseline in the request, each BaselineAppliedStatus is recomputed from
        /// the stored statuses and the session type; with any deleted one the flags are left as
        /// they are, which after appended removals means the values cleared by
        /// ResetAppliedStatusOfBaselines.
        /// </summary>
        private void UpdateAppliedStatusOfBaseline(BaselineRequest request, List<BaselineStatusModel> baselineStatuses)
        {
            //Checks for any deleted policy else Skips updating the applied status
            if (request.Baselines != null && request.Baselines.Any(baseline => baseline.IsDeleted))
            {
                return;
            }

            logger.LogDebug("NonLGPOHandler: Updates the applied status of the baselines");

            if (request.Baselines != null)
            {
                foreach (var baseline in request.Baselines)
                {
                    baseline.BaselineAppliedStatus = IsBaselineAlreadyApplied(baseline, baselineStatuses, request.Configuration.IsActiveUserSession);
                }
            }
        }

        /// <summary>
        /// Updates the list of baselines, marking deleted baselines appropriately or adds a new one if it doesn't exist,
        /// Resets hash in sample scheduler and resets the applied status of the baselines.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="baselineStatusModels"></param>
        private async Task<List<PayloadResult>?> UpdateBaselineWithDeletedStatusAsync(BaselineRequest request, List<BaselineStatusModel>? baselineStatusModels)
        {
            // Each stored status either clears IsDeleted on its matching request baseline, is
            // skipped, or becomes a new deleted entry appended to the request; the hash and
            // applied flags are reset once after the loop if anything was appended.
            var baselineResetRequired = false;

            if (baselineStatusModels is not null)
            {
                foreach (var baselineStatus in baselineStatusModels)
                {
                    //Fetching cached baseline and updating the deleted value as False;
                    //otherwise updates the deleted value as true when it is not present in the request object
                    var deleteBaselinetStatus = PendingOrRemovedStatuses.Contains(baselineStatus.Status);
                    // A status in PendingOrRemovedStatuses never matches here, so such a baseline
                    // always goes to the else branch even when the request carries it.
                    var baseline = request.Baselines?.Find(baseline => baseline.BaselineUuid == baselineStatus.BaselineId && !deleteBaselinetStatus);

                    if (baseline != null)
                    {
                        baseline.IsDeleted = false;
                    }
                    else
                    {
                        if (deleteBaselinetStatus)
                        {
                            // Unknown values count as true, so a status from
                            // PendingOrRemovedStatuses with a null InstalledInUserSession is
                            // always skipped.
                            var installedInUserSession = baselineStatus.InstalledInUserSession ?? true;
                            var hasMachinePolicies = baselineStatus.HasMachinePolicies ?? true;

                            // Such a status is left alone when it was installed in a user session,
                            // when there is no user session and it has no machine policies, or
                            // when it is a Pending_Install held back by prerequisite failures.
                            if (installedInUserSession
                                || (!request.Configuration.IsActiveUserSession && !hasMachinePolicies)
                                || (baselineStatus.Status == Status.Pending_Install && baselineStatus.HasPrerequisiteFailures))
                            {
                                continue;
                            }
                        }

                        // The entry takes the stored name and version with an empty metadata list,
                        // so RestoreBackUp finds no INF metadata in it; unknown policy flags
                        // default to true.
                        baseline = new PayloadResult
                        {
                            BaselineUuid = baselineStatus.BaselineId,
                            Name = baselineStatus.BaselineName,
                            IsDeleted = true,
                            MetadataCollection = new List<Metadata>(),
                            Version = baselineStatus.BaselineVersion,
                            HasMachinePolicies = baselineStatus.HasMachinePolicies ?? true,
                            HasUserPolicies = baselineStatus.HasUserPolicies ?? true
                        };
                        logger.LogDebug("NonLGPOHandler: Updates the deleted status of the Baseline {BaselineUUID}, {Name}", baselineStatus.BaselineId, baselineStatus.BaselineName);
                        baselineResetRequired = true;
                        request.Baselines?.Add(baseline);
                    }
                }

                if (baselineResetRequired)
                {
                    await ResetHashInSampleSchedulerAsync().ConfigureAwait(false);
                    ResetAppliedStatusOfBaselines(request);
                }
            }

            return request.Baselines;
        }

        private bool ContainsDeletedBaseline(BaselineRequest request)
        {
            return request.Baselines.Exists(baseline => baseline.IsDeleted);
        }

        /// <summary>
        /// Two backups in sequence: the LGPO master backup is attempted only if the INI/CSV/ADMX
        /// backup succeeded, and either failure leads to the same error status and exception.
        /// </summary>
        private async Task ExecuteBackUpAsync(BaselineRequest request)
        {
            var backupExecuted = nonLgpoExecutor.BackupPolicies();

            if (backupExecuted)
            {
                backupExecuted = await lgpoCommandExecutor.CreateLgpoMasterBackupAsync(request.Configuration.IsActiveUserSession);
            }

            if (!backupExecuted)
            {
                // Every request baseline is marked FAILED_INSTALL with BackupFailed before the
                // throw, so the server gets the failure even though the handler stops.
                await SaveFailureStatusToApiAsync(request, "Failed to take backup of INI/CSV/ADMX policies.", ErrorCodes.BackupFailed);
                throw new Exception("Failed to execute the INI/CSV/ADMX back up command");
            }
        }

        /// <summary>
        /// Acts only when reapplying or removing. The secedit database is deleted unless this is an
        /// unforced, user-session-only reapply whose baselines have no INF metadata; the Sysnative
        /// copy is deleted every time this branch runs, and then the master backup policies are
        /// restored.
        /// </summary>
        private void RestoreBackUp(BaselineRequest request, bool canReapply)
        {
            if (canReapply || ContainsDeletedBaseline(request))
            {
                var shouldDeleteSecEditDatabase = true;

                if (request.Configuration.Reapply && request.Configuration.OnlyApplyUserSession && !request.Configuration.ForceReapply)
                {
                    // A null list yields null here, which GetValueOrDefault turns into false.
                    // Example: Reapply and OnlyApplyUserSession true, ForceReapply false and no
                    // INF entries gives false, so DeleteSecEditDatabase is not called.
                    var baselineHasInfTypeInItsMetadata = request?.Baselines?.Exists(baseline => baseline.MetadataCollection?.Exists(metadata => metadata.Type == GPOFileType.INF) ?? false);

                    shouldDeleteSecEditDatabase = baselineHasInfTypeInItsMetadata.GetValueOrDefault();
                }

                if (shouldDeleteSecEditDatabase)
                {
                    DeleteSecEditDatabase();
                }

                DeleteSecEditDatabaseFromSysnative();

                logger.LogDebug("NonLGPOHandler: Restores the master backup. Reapply:{Reapply}, ForceReapply:{ForceReapply}",
                    request.Configuration.Reapply, request.Configuration.ForceReapply);
                nonLgpoExecutor.RestorePolicies(request.Configuration.IsActiveUserSession,
                    request.Configuration.OnlyApplyUserSession);
                isBaselineApplied = true;
            }
        }

        private async Task DeleteBaselineAsync(BaselineRequest request)
        {
            var filteredBaseline = request.Baselines.Where(baseline => baseline.IsDeleted);

            if (filteredBaseline.Any())
            {
                // The device UUID is fetched once and stamped on every removal record.
                var uuid = await baselineHelper.GetDeviceUUIDAsync();
                isBaselineApplied = true;

                foreach (var baseline in filteredBaseline)
                {
                    logger.LogDebug("Deleting the Baseline {Name}", baseline.Name);
                    var deletedBaseline =
                    new Baseline
                    {
                        BaselineUuid = baseline.BaselineUuid,
                        Status = (int)Status.CONFIRMED_REMOVAL,
                        BaselineVersion = baseline.Version,
                        BaselineName = baseline.Name,
                        DeviceUUID = uuid
                    };

                    logger.LogDebug("Add the deleted Baseline {Name} to the list to be updated to server", baseline.Name);
                    // The record goes into the inherited upload list, and the local status store
                    // gets CONFIRMED_REMOVAL for the same baseline.
                    baselines.Add(deletedBaseline);
                    logger.LogDebug("Saving the deleted baseline {Name} to database", baseline.Name);
                    await baselineStatusService.SaveStatusAsync(baseline, Status.CONFIRMED_REMOVAL, request.Configuration.IsActiveUserSession, request.Configuration.IsBaselineViaDsmFeatureEnabled).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Resets the applied status of the baselines.
        /// </summary>
        /// <param name="request"></param>
        private void ResetAppliedStatusOfBaselines(BaselineRequest request)
        {
            foreach (var baseline in request.Baselines.Where(baseline => baseline.BaselineAppliedStatus && !baseline.IsDeleted))
            {
                baseline.BaselineAppliedStatus = false;
            }
        }

        private void CreateIntermediateBackUp(PayloadResult baseline)
        {
            nonLgpoExecutor.CreateIntermediateBackUp(baseline);
        }

        private void RestoreIntermediateBackUp(PayloadResult baseline)
        {
            nonLgpoExecutor.RestoreIntermediateBackUp(baseline);
        }

        /// <summary>
        /// A null list returns without touching the hash or the server. Otherwise the sample
        /// scheduler hash is reset, every request baseline gets a FAILED_INSTALL record with the
        /// given code and message, and those records are saved locally and then sent to the server.
        /// </summary>
        private async Task SaveFailureStatusToApiAsync(BaselineRequest request, string errorMessage, ErrorCodes errorCode)
        {
            if (request.Baselines is null)
            {
                return;
            }

            await ResetHashInSampleSchedulerAsync().ConfigureAwait(false);

            foreach (var baseline in request.Baselines)
            {
                await AddToBaselineListAsync(baseline, Status.FAILED_INSTALL, (int)errorCode, errorMessage).ConfigureAwait(false);
            }

            await baselineStatusService.SaveBaselineStatusesAsync(baselines, request.Baselines, request.Configuration.IsActiveUserSession, request.Configuration.IsBaselineViaDsmFeatureEnabled).ConfigureAwait(false);
            await UpdateFailuresToServerAsync(request, baselines).ConfigureAwait(false);
        }

        private async Task ClearFoldersAsync(BaselineRequest request)
        {
            await nonLgpoExecutor.ClearFoldersAsync(request).ConfigureAwait(false);
        }
    }
}
