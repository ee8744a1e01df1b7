/*
 * Applies security baselines to this machine by running LGPO.exe on per-baseline policy folders
 * and handing other policy files to a separate executor, and it reverts them on uninstall.
 * HandleRequestAsync checks that LGPO.exe exists and is signed, loads stored status records, takes
 * master backups, and then ApplyPolicyAsync picks one of two paths. If any stored baseline has
 * left the request or a reapply is due, everything is restored to the master backups and every
 * active baseline is applied again; otherwise only baselines not yet applied are applied. Each
 * apply takes an intermediate backup first and rolls back to it on failure. The entry points set
 * baselineConfiguration and isBaselineApplied, which most other methods read, and status entries
 * collect in the baselines list that is uploaded at the end of a request.
 */
namespace VELVEREN.Win32.BaselineGPO.Handlers
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using Core.Model;
    using Core.Provider;
    using Microsoft.Extensions.Logging;
    using VELVEREN.Win32.BaselineGPO.CommandExecutor.Interface;
    using VELVEREN.Win32.BaselineGPO.Interface;
    using VELVEREN.Win32.BaselineGPO.Model;
    using VELVEREN.Win32.BaselineGPO.PolicyCompliance.Extensions;
    using VELVEREN.Win32.Utilities.FileSignatureValidator;
    using VELVEREN.Win32.Utilities.GenericHelper;
    using VELVEREN.Win32.Utilities.RegistryManager;
    using VELVEREN.Win32.Utilities.Wrapper.Abstract;

    /// <summary>
    /// This class is responsible for parsing Lgpo and non-Lgpo templates
    /// and apply policies through Lgpo and non-Lgpo executors
    /// </summary>
    public class LgpoHandler : BaselineHandler
    {
        // File signature validator
        private readonly IFileSignatureValidator fileSignatureValidator;

        /// <summary>
        /// The non LgpoExecutor object instance
        /// </summary>
        private readonly INonLgpoExecutor nonLgpoExecutor;

        /// <summary>
        /// The ILgpoCommandExecutor object instance
        /// </summary>
        private readonly ILgpoCommandExecutor lgpoCommandExecutor;

        /// <summary>
        /// Kept for this class's own log messages; the same instance is also passed to the base
        /// constructor.
        /// </summary>
        private readonly ILogger<LgpoHandler> logger;
        /// <summary>
        /// Cleared at the start of every request and set when a baseline is applied or when stored
        /// baselines are marked Removing; HandleRequestAsync moves on to the successor only when it
        /// is true.
        /// </summary>
        private bool isBaselineApplied;
        /// <summary>
        /// Replaced by each HandleRequestAsync and UninstallBaselineAsync call; ApplyLGPO,
        /// RestoreLgpoMasterBackup, RestoreBackUp and the backup methods read its flags, so they
        /// must only run after one of those entry points has set it.
        /// </summary>
        private BaselineConfiguration baselineConfiguration;

        /// <summary>
        /// Initializes a new instance of the <see cref="LgpoHandler"/> class
        /// </summary>
        /// <param name="logger">logger</param>
        /// <param name="helper">generic helper</param>
        /// <param name="fileSystemWrapper">File System Wrapper</param>
        /// <param name="fileSignatureValidator">Signature validator</param>
        /// <param name="baselineHelper">Baseline Helper</param>
        /// <param name="nonLgpoExecutor">nonLgpoExecutor</param>
        /// <param name="registryManager">registry manager</param>
        /// <param name="baselineSampleV2Reporter">Baseline sample v2 reporter</param>
        /// <param name="baselineStatusService">Baseline status service</param>
        /// <param name="sampleSchedulerProvider">Sample scheduler provider instance</param>
        /// <param name="lgpoCommandExecutor">lgpoCommandExecutor</param>
        public LgpoHandler(
            ILogger<LgpoHandler> logger,
            IHelper helper,
            IFileSystemWrapper fileSystemWrapper,
            IFileSignatureValidator fileSignatureValidator,
            IBaselineHelper baselineHelper,
            INonLgpoExecutor nonLgpoExecutor,
            IRegistryManager registryManager,
            IBaselineSampleV2Reporter baselineSampleV2Reporter,
            IBaselineStatusService baselineStatusService,
            ISampleSchedulerProvider sampleSchedulerProvider,
            ILgpoCommandExecutor lgpoCommandExecutor)
            : base(logger, fileSystemWrapper, helper, registryManager, baselineSampleV2Reporter, baselineHelper, baselineStatusService, sampleSchedulerProvider)
        {
            this.logger = logger;
            this.fileSignatureValidator = fileSignatureValidator;
            this.nonLgpoExecutor = nonLgpoExecutor;
            this.lgpoCommandExecutor = lgpoCommandExecutor;
            // Status entries queued during a request (for example by
            // AddDeletedBaselinesToStatusUploadListAsync) go into this list, and ApplyPolicyAsync
            // uploads it at its end.
            this.baselines = new List<Baseline>();
        }

        /// <summary>
        /// Handles request from payload result
        /// </summary>
        /// <param name="request"> baseline request</param>
        public async override Task HandleRequestAsync(BaselineRequest request)
        {
            // Resetting here keeps a success from an earlier request on the same instance from
            // triggering successor navigation for this one.
            this.isBaselineApplied = false;
            // Assigned before validation because ValidateLGPOAsync may call
            // SaveFailureStatusToApiAsync, which reads IsActiveUserSession from this
            // configuration.
            this.baselineConfiguration = request.Configuration;

            this.logger.LogInformation("Entering baseline LGPO handler. Reapply: {Reapply}, ForceReapply: {ForceReapply}, IsActiveUserSession {IsActiveUserSession}, OnlyApplyUserSession: {OnlyApplyUserSession}", this.baselineConfiguration.Reapply, this.baselineConfiguration.ForceReapply, this.baselineConfiguration.IsActiveUserSession, this.baselineConfiguration.OnlyApplyUserSession);

            var lgpoPath = this.helper.GetLGPOPath();

            // On a missing or unsigned LGPO.exe the failure has already been saved and uploaded
            // for the LGPO-template baselines, so nothing is backed up or applied.
            if (!await this.ValidateLGPOAsync(lgpoPath, request))
            {
                return;
            }

            // Check with the LiteDb database to see if the Baseline from payload is exist or not.
            var savedBaselines = await this.GetRelevantBaselinesAsync(this.baselineConfiguration).ConfigureAwait(false);

            // Processing goes on when either side has entries. For example, a request with no
            // baselines but two stored records continues, so those two can be handled as deleted.
            // A null list counts as empty because the null-conditional comparison yields false.
            if (request == null || (!(request.Baselines?.Count > 0) && !(savedBaselines?.Count > 0)))
            {
                this.logger.LogInformation("No baselines to process.");
                return;
            }

            // Master backups are taken before any policy changes. A failed backup is recorded as a
            // failure but does not stop processing.
            await this.CreateMasterBackUpsAsync(request).ConfigureAwait(false);

            // Per-baseline policy folders named by UUID, their "_backup" folders and the master
            // backup folder all live under this folder.
            var baselineFolder = Path.Combine(this.helper.AgentBinaryPath, "Baseline");

            // The stored records passed here are used both to find deleted baselines and to skip
            // ones already applied.
            await this.ApplyPolicyAsync(baselineFolder, request, savedBaselines);

            // Post Policy Applied, cleanup
            if (this.isBaselineApplied)
            {
                // Successor navigation runs only on a plain run or a forced reapply. For example,
                // Reapply=true with ForceReapply=false applies the policies but does not navigate.
                if (!this.baselineConfiguration.Reapply || this.baselineConfiguration.ForceReapply)
                {
                    await this.NavigateToSuccessorAsync(request, false);
                }
            }
        }

        /// <summary>
        /// Uninstalls all baselines
        /// </summary>
        /// <returns>Returns task object</returns>
        public override async Task UninstallBaselineAsync()
        {
            // Uninstall does not use a request, so it builds its own configuration and queries the
            // live session state for IsActiveUserSession.
            this.logger.LogDebug("Uninstalling all baselines");
            // OnlyApplyUserSession is false, so the restores below cover machine policies, and
            // user policies too when a user session is active.
            this.baselineConfiguration = new BaselineConfiguration(false, false, false, false, false, false)
            {
                IsActiveUserSession = await this.baselineHelper.IsActiveUserSessionAsync().ConfigureAwait(false),
                OnlyApplyUserSession = false,
            };

            // Check for BaselineBackUp, if the Baseline was never applied before
            var targetFolder = Path.Combine(this.helper.AgentBinaryPath, "Baseline");
            // No Baseline folder means no baseline or master backup was ever written, so the
            // method returns before any policy reset.
            if (!this.fileSystemWrapper.IsDirectoryExists(targetFolder))
            {
                return;
            }

            // Both secedit database locations are removed unconditionally here, while
            // RestoreBackUp skips this step for user-only runs.
            this.DeleteSecEditDatabase();
            this.DeleteSecEditDatabaseFromSysnative();

            // Reset Windows Local Group Policies
            this.ResetWindowsLocalGroupPolicy(this.baselineConfiguration.OnlyApplyUserSession);
            // The group policy update runs right after the reset so the reset state is in effect
            // before the master backups are laid back on.
            this.ExecuteGroupPolicyUpdate();

            // Restoring to Master back up
            this.nonLgpoExecutor.RestorePolicies(this.baselineConfiguration.IsActiveUserSession, this.baselineConfiguration.OnlyApplyUserSession);

            // The LGPO master restore needs the executable to be present and signed; the non-LGPO
            // restore above and the folder deletion below run either way.
            var lgpoPath = this.helper.GetLGPOPath();
            if (this.fileSystemWrapper.IsFileExists(lgpoPath))
            {
                // The check uses the same publisher name as ValidateLGPOAsync, so uninstall
                // accepts exactly the executables that apply accepts.
                if (this.fileSignatureValidator.VerifyFileTrustAndSignature(lgpoPath, "Microsoft Corporation"))
                {
                    this.logger.LogDebug("Lgpo.exe is found and valid. Restoring LGPO master backup.");
                    // Runs ApplyLGPO on each backup folder, so the same scope-based cloning rules
                    // apply as for baseline folders.
                    this.RestoreLgpoMasterBackup();
                }
                else
                {
                    // Only this step is skipped; the method goes on to delete the Baseline folder,
                    // master backups included.
                    this.logger.LogError("Lgpo.exe is not signed by Microsoft. Not restoring LGPO master backup.");
                }
            }

            // Deletes the Baseline folder
            this.fileSystemWrapper.DeleteDirectory(targetFolder, true);
        }

        /// <summary>
        /// Returns true only when the file at lgpoPath exists and passes the trust and signature
        /// check. Each failure saves and uploads a status with its own error code (LgpoNotExist or
        /// LgpoNotSigned) before logging and returning false.
        /// </summary>
        private async Task<bool> ValidateLGPOAsync(string lgpoPath, BaselineRequest request)
        {
            this.logger.LogDebug("Validates the LGPO file");
            if (!this.fileSystemWrapper.IsFileExists(lgpoPath))
            {
                // lgpoPath is the path GetLGPOPath returns, and the format string inserts it in
                // both {0} positions.
                var fileNotExistErrorMessage = string.Format("Lgpo.exe does not exist in folder {0}. Please copy LGPO.exe to this folder {0} in order to apply the Baselines.", lgpoPath);
                await this.SaveFailureStatusToApiAsync(request, fileNotExistErrorMessage, ErrorCodes.LgpoNotExist).ConfigureAwait(false);
                this.logger.LogError("{Error}", fileNotExistErrorMessage);
                return false;
            }

            this.logger.LogDebug("Validates for the trust and its signature");
            if (!this.fileSignatureValidator.VerifyFileTrustAndSignature(lgpoPath, "Microsoft Corporation"))
            {
                var fileNotExistErrorMessage = string.Format("{0} is not signed by Microsoft and Could be security risk. Please validate the executable is authentic and provide one that is signed for use.", lgpoPath);
                await this.SaveFailureStatusToApiAsync(request, fileNotExistErrorMessage, ErrorCodes.LgpoNotSigned).ConfigureAwait(false);
                this.logger.LogError("{Error}", fileNotExistErrorMessage);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Applies LGPO settings
        /// </summary>
        /// <param name="baselineFolder">Baseline folder</param>
        private void ApplyLGPO(string baselineFolder)
        {
            // The folder is chosen in this order. With OnlyApplyUserSession a user-only clone is
            // used even when IsActiveUserSession is false. With no active session a machine-only
            // clone is used. Otherwise the folder is passed as-is with both scopes.
            string lgpoFolder;
            if (this.baselineConfiguration.OnlyApplyUserSession)
            {
                lgpoFolder = this.GenerateScopedOnlyLgpoFolder(baselineFolder, isUserScoped: true);
            }
            else if (!this.baselineConfiguration.IsActiveUserSession)
            {
                lgpoFolder = this.GenerateScopedOnlyLgpoFolder(baselineFolder, isUserScoped: false);
            }
            else
            {
                lgpoFolder = baselineFolder;
            }

            this.logger.LogInformation("Calls LGPO.exe to apply policies from the baseline folder {targetFolder} with ActiveUserSession: {activeUserSession}", lgpoFolder, this.baselineConfiguration.IsActiveUserSession);

            // For a folder X this yields /g "X" /v. The quotes keep a path with spaces as one
            // argument.
            var arguments = "/g \"" + lgpoFolder + "\" /v";
            var result = this.baselineHelper.StartLgpoProcess(this.helper.GetLGPOPath(), arguments);

            // This condition is true in exactly the two cases where a clone was generated above,
            // so only the temporary clone is deleted, never the source folder.
            if (!this.baselineConfiguration.IsActiveUserSession || this.baselineConfiguration.OnlyApplyUserSession)
            {
                this.fileSystemWrapper.DeleteDirectory(lgpoFolder, recursive: true);
            }

            // Throw it after cleanup
            if (!result)
            {
                // The exception propagates to the caller. ApplyBaselineAsync catches it and rolls
                // back, while restore paths that reach ApplyLGPO through RestoreLocalGroupPolicy
                // let it pass upward.
                throw new InvalidOperationException("Failed to execute the LGPO command to apply the policies in " + baselineFolder);
            }
        }

        /// <summary>
        /// RestoreLgpoMasterBackup
        /// </summary>
        private void RestoreLgpoMasterBackup()
        {
            // Master backups sit in Baseline\BaselineBackup, next to the per-baseline folders.
            var masterBackupTargetFolder = Path.Combine(this.helper.AgentBinaryPath, "Baseline", "BaselineBackup");
            var backUpMachinePath = Path.Combine(masterBackupTargetFolder, "LGPOBackup");

            // Checking the existence of LGPOBackup (To handle issue of one time install where reapply is used)
            if (this.fileSystemWrapper.IsDirectoryExists(backUpMachinePath))
            {
                // The single-folder LGPOBackup is restored whenever it exists, with no scope
                // check.
                this.RestoreLocalGroupPolicy(backUpMachinePath);
            }

            var lgpoMachinePath = Path.Combine(masterBackupTargetFolder, "LGPOBackup_Machine");
            var lgpoUserPath = Path.Combine(masterBackupTargetFolder, "LGPOBackup_User");

            // The machine backup is skipped on user-only runs. For example,
            // IsActiveUserSession=false with OnlyApplyUserSession=false restores only the machine
            // backup, and ApplyLGPO strips user-scoped policies from its clone.
            if (!this.baselineConfiguration.OnlyApplyUserSession && this.fileSystemWrapper.IsDirectoryExists(lgpoMachinePath))
            {
                this.RestoreLocalGroupPolicy(lgpoMachinePath);
            }

            // The user backup is restored only with an active user session, including user-only
            // runs, where ApplyLGPO then keeps only the user-scoped policies.
            if (this.baselineConfiguration.IsActiveUserSession && this.fileSystemWrapper.IsDirectoryExists(lgpoUserPath))
            {
                this.RestoreLocalGroupPolicy(lgpoUserPath);
            }
        }

        /// <summary>
        /// Restores the local group policy
        /// </summary>
        /// <param name="targetFolder">Back up folder</param>
        private void RestoreLocalGroupPolicy(string targetFolder)
        {
            this.logger.LogDebug("Restores the local group policies");
            // A restore is an LGPO /g apply of the backup folder, so backup folders must keep the
            // layout LGPO.exe accepts for import.
            this.ApplyLGPO(targetFolder);
        }

        /// <summary>
        /// ApplyPolicyAsync
        /// </summary>
        /// <param name="baselineFolder">BaselineFolder</param>
        /// <param name="request"> baseline request</param>
        /// <param name="baselineStatusModels">baselines from db</param>
        /// <returns>task result object</returns>
        private async Task ApplyPolicyAsync(string baselineFolder, BaselineRequest request, List<BaselineStatusModel> baselineStatusModels)
        {
            this.logger.LogInformation("Applies the policies from the Baseline Folder {baselineFolder}", baselineFolder);
            // Uploads of earlier failed installs are retried before new work, so the server can
            // catch up even if this request changes nothing.
            await this.RetryUpdateServerStatusAsync(baselineStatusModels, request).ConfigureAwait(false);

            List<PayloadResult> payloadResults = this.UpdatePayloadWithDeletedStatus(request, baselineStatusModels);

            this.logger.LogDebug($"LGPO Handler: PayloadResults has been prepared with new/deleted baselines and LastApplied Dates are set from LiteDB");
            // Last-applied dates from the stored records are copied onto the request baselines
            // before the reapply checks on the next line use the request.
            this.UpdateLastAppliedDate(request.Baselines, baselineStatusModels);

            // ForceReapply logic
            var forceReapply = this.baselineConfiguration.ForceReapply || this.IsReapplyScheduled(request) || this.IsBaselineVersionChanged(request.Baselines, baselineStatusModels);

            // A deleted baseline cannot be removed on its own, so any deletion or forced reapply
            // takes the full path: restore the master backups, then reapply every active baseline.
            // Otherwise only new or not-yet-applied baselines are applied on top.
            if (payloadResults.Exists(x => x.IsDeleted) || forceReapply)
            {
                this.UpdateReapplyStatus(request, forceReapply);
                this.logger.LogDebug($"LGPO Handler: Either Payload changed due to version update or deletion / Reapplying / ForceReapplying");
                this.logger.LogDebug("Reverting to master backup and applying valid baselines { Reapply}, { ForceReapply}", this.baselineConfiguration.Reapply, this.baselineConfiguration.ForceReapply);
                await this.ProcessDeletedBaselinesTaskAsync(payloadResults);
            }
            else
            {
                this.logger.LogDebug("There are no updated/deleted baselines. Proceeding to check and apply new Baselines, if any");
                await this.ProcessBaselinesAsync(baselineStatusModels, request).ConfigureAwait(false);
            }

            // Remove the backup folder
            await this.ClearFoldersAsync(request).ConfigureAwait(false);
            // The list uploaded here holds the entries queued during this request, including the
            // Removing entries for deleted baselines.
            await this.UploadBaselineStatusToApiAsync(request, this.baselines);
        }

        /// <summary>
        /// When the no-user feature flag is set, no retry happens. Otherwise each stored record
        /// with server status FAILED_INSTALL and RetryCount below 5 is rebuilt as a Baseline and
        /// re-sent. A record at RetryCount 4 is sent, one at 5 is not. This uses a local list, so
        /// these entries stay out of the main status list.
        /// </summary>
        private async Task RetryUpdateServerStatusAsync(List<BaselineStatusModel> baselineStatusModels, BaselineRequest request)
        {
            if (this.baselineConfiguration.IsBaselineNoUserFeatureEnabled)
            {
                this.logger.LogDebug("Skipping the check for previous failed updates and retry attempts on LGPOHandler");
            }
            else
            {
                List<Baseline> baselines = new List<Baseline>();
                IEnumerable<BaselineStatusModel> failedBaselineStatusModels = baselineStatusModels.Where(baseline => baseline.ServerStatus.Equals(Status.FAILED_INSTALL) && baseline.RetryCount < 5);
                if (failedBaselineStatusModels.Any())
                {
                    // The device UUID is fetched once, and only when there is at least one record
                    // to send.
                    var deviceUUID = await this.baselineHelper.GetDeviceUUIDAsync();
                    foreach (BaselineStatusModel baselineStatusModel in failedBaselineStatusModels)
                    {
                        var model = new Baseline()
                        {
                            BaselineUuid = baselineStatusModel.BaselineId,
                            ErrorCode = (int)baselineStatusModel.ErrorCode,
                            ErrorMessage = baselineStatusModel.ErrorMessage,
                            Status = (int)baselineStatusModel.Status,
                            BaselineVersion = baselineStatusModel.BaselineVersion,
                            BaselineName = baselineStatusModel.BaselineName,
                            DeviceUUID = deviceUUID,
                        };
                        baselines.Add(model);
                    }

                    await this.UploadBaselineStatusToApiAsync(request, baselines).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Sets the status of the deleted payload to Removing.
        /// Sets the HasMachinePolicies and HasUserPolicies from Database to payload
        /// If the baseline is new, then It will be added to the payloadResult to be applied newly.
        /// </summary>
        /// <param name="request">baseline request</param>
        /// <param name="baselineStatusModels"> baselines from db</param>
        /// <returns> list of payloadResults</returns>
        private List<PayloadResult> UpdatePayloadWithDeletedStatus(BaselineRequest request, List<BaselineStatusModel> baselineStatusModels)
        {
            // Deleted entries are collected first and new ones second. With no stored records the
            // list stays empty, so only the force-reapply conditions can pick the full path.
            List<PayloadResult> payloadResults = new List<PayloadResult>();
            if (baselineStatusModels != null)
            {
                this.SetDeletedBaselines(request, baselineStatusModels, payloadResults);
                this.SetNewBaselines(request, baselineStatusModels, payloadResults);
            }

            return payloadResults;
        }

        /// <summary>
        /// Adds one entry per stored record, except for skipped ones. A record whose UUID is still
        /// in the request adds the request's own object with IsDeleted=false, so it is reapplied on
        /// the full path. A record missing from the request adds a new entry marked deleted.
        /// </summary>
        private void SetDeletedBaselines(BaselineRequest request, List<BaselineStatusModel> baselineStatusModels, List<PayloadResult> payloadResults)
        {
            foreach (BaselineStatusModel baselineStatus in baselineStatusModels)
            {
                // A stored record whose status is pending or removed never matches, so its request
                // counterpart is treated as new by SetNewBaselines instead.
                var payload = request.Baselines.Find(baseline => baseline.BaselineUuid.Equals(baselineStatus.BaselineId) && !BaselineHandler.PendingOrRemovedStatuses.Contains(baselineStatus.Status));

                if (payload != null)
                {
                    payload.IsDeleted = false;
                }
                else
                {
                    // A missing InstalledInUserSession value counts as a user-session install.
                    bool isCurrentInstallInUserSession = !baselineStatus.InstalledInUserSession.HasValue || baselineStatus.InstalledInUserSession.Value;
                    // Pending or removed records from a user-session install need no removal, and
                    // confirmed installs with prerequisite failures are skipped too. A pending
                    // record installed outside a user session (InstalledInUserSession=false) still
                    // gets a deleted entry.
                    if ((BaselineHandler.PendingOrRemovedStatuses.Contains(baselineStatus.Status) && isCurrentInstallInUserSession)
                        || (baselineStatus.Status == Status.CONFIRMED_INSTALL && baselineStatus.HasPrerequisiteFailures))
                    {
                        continue;
                    }

                    payload = new PayloadResult
                    {
                        BaselineUuid = baselineStatus.BaselineId,
                        Name = baselineStatus.BaselineName,
                        IsDeleted = true,
                        Version = baselineStatus.BaselineVersion,
                        HasMachinePolicies = baselineStatus.HasMachinePolicies.GetValueOrDefault(true),
                        HasUserPolicies = baselineStatus.HasUserPolicies.GetValueOrDefault(true),
                    };

                    this.logger.LogDebug($"LGPOHandler: Updates the deleted status of Baseline {{BaselineUUID}}, {{Name}}", baselineStatus.BaselineId, baselineStatus.BaselineName);
                }

                payloadResults.Add(payload);
            }
        }

        /// <summary>
        /// Adds each request baseline that has no stored record or whose stored status is pending
        /// or removed. For a UUID with one stored record this is the reverse of the match in
        /// SetDeletedBaselines, so that baseline is not added twice.
        /// </summary>
        private void SetNewBaselines(BaselineRequest request, List<BaselineStatusModel> baselineStatusModels, List<PayloadResult> payloadResults)
        {
            foreach (PayloadResult baseline in request.Baselines)
            {
                BaselineStatusModel baselineStatus = baselineStatusModels.Find(status => status.BaselineId.Equals(baseline.BaselineUuid));
                if (baselineStatus == null || BaselineHandler.PendingOrRemovedStatuses.Contains(baselineStatus.Status))
                {
                    payloadResults.Add(baseline);
                }
            }
        }

        /// <summary>
        /// ProcessDeletedBaselines
        /// </summary>
        /// <param name="payloadResults">list of baselines from Backend, which were updated or deleted</param>
        /// <returns>Task acknowledgement</returns>
        private async Task ProcessDeletedBaselinesTaskAsync(List<PayloadResult> payloadResults)
        {
            // Deleted baselines are saved as Removing before the master restore, so the database
            // already shows the removal while it is in progress.
            await this.SetStatusofDeletedBaselineAsync(payloadResults).ConfigureAwait(false);

            var lgpoPath = this.helper.GetLGPOPath();

            // The full restore runs only when LGPO.exe is present. Reapplying the remaining
            // baselines below still happens without it.
            if (this.fileSystemWrapper.IsFileExists(lgpoPath))
            {
                this.RestoreBackUp();
            }

            // Added deleted Baselines to the list, after LGPO master backup Restore has been done
            await this.AddDeletedBaselinesToStatusUploadListAsync(payloadResults).ConfigureAwait(false);

            // Entries marked deleted are excluded, and so are entries with prerequisite errors.
            // Everything else is applied on top of the restored master state, whether it was
            // already active or is new.
            var newActiveBaselines = payloadResults.Where(payloadResult => payloadResult.IsDeleted == false && payloadResult.HasPrerequisiteError == false);
            foreach (var baseline in newActiveBaselines)
            {
                await this.ApplyBaselineAsync(baseline).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Restores Intermediate back up for the baselines
        /// </summary>
        /// <param name="baseline">Baseline</param>
        /// <param name="backupFolder">Backup folder</param>
        private void RestoreIntermediateBackup(PayloadResult baseline, string backupFolder)
        {
            // The LGPO restore runs only for LGPO templates, matching the LGPO backup taken only
            // for them; the non-LGPO restore always runs.
            if (BaselineHandler.LgpoTemplates.Contains(baseline.BaselineTemplateType))
            {
                this.RestoreLocalGroupPolicy(backupFolder);
            }

            this.RestoreIntermediateBackUp(baseline);
        }

        /// <summary>
        /// The incremental path skips baselines with prerequisite errors and those
        /// IsBaselineAlreadyApplied reports as applied for the current session type, then applies
        /// the rest in request order.
        /// </summary>
        private async Task ProcessBaselinesAsync(List<BaselineStatusModel> baselineStatusModels, BaselineRequest request)
        {
            this.logger.LogDebug("Payload has {Count} baselines", request.Baselines.Count);
            var baselines = request.Baselines.Where(x => x.HasPrerequisiteError == false);
            foreach (PayloadResult baseline in baselines)
            {
                if (!this.IsBaselineAlreadyApplied(baseline, baselineStatusModels, this.baselineConfiguration.IsActiveUserSession))
                {
                    await this.ApplyBaselineAsync(baseline).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Saves failure status to api
        /// </summary>
        /// <param name="request">baseline request</param>
        /// <param name="errorMessage">error mesaage</param>
        /// <param name="errorCode">error codes</param>
        /// <returns>Task Object</returns>
        private async Task SaveFailureStatusToApiAsync(BaselineRequest request, string errorMessage, ErrorCodes errorCode)
        {
            // A request with no baseline list returns before anything is saved or the scheduler
            // hash is reset.
            if (request.Baselines == null)
            {
                return;
            }

            await this.ResetHashInSampleSchedulerAsync().ConfigureAwait(false);
            // Only LGPO-template baselines are marked FAILED_INSTALL, since only they depend on
            // LGPO.exe and its master backup; other baselines in the request keep their state.
            foreach (PayloadResult baseline in request.Baselines)
            {
                if (BaselineHandler.LgpoTemplates.Contains(baseline.BaselineTemplateType))
                {
                    await this.AddToBaselineListAsync(baseline, Status.FAILED_INSTALL, (int)errorCode, errorMessage).ConfigureAwait(false);
                }
            }

            // The statuses are saved locally before the failures are pushed to the server.
            await this.baselineStatusService.SaveBaselineStatusesAsync(
                this.baselines,
                request.Baselines,
                this.baselineConfiguration.IsActiveUserSession,
                false).ConfigureAwait(false);

            await this.UpdateFailuresToServerAsync(request, this.baselines).ConfigureAwait(false);
        }

        /// <summary>
        /// Creates baseline folder for specific baseline and takes intermediate back up
        /// </summary>
        /// <param name="baseline">baseline</param>
        /// <param name="backupFolder">backup folder</param>
        /// <returns>Boolean value corresponding with the back up is successful or not</returns>
        private async Task<bool> CreateBaselineFolderandIntermediateBackUpAsync(PayloadResult baseline, string backupFolder)
        {
            // Deletes Back up folder which may have created before an unexpected service stoppage  occurs before the baseline status has been updated on the API.
            this.fileSystemWrapper.DeleteDirectory(backupFolder, true, false);

            // Copying the policies before overwriting with new ones
            this.logger.LogInformation("Creating the backup folder {BackupFolder}", backupFolder);

            // creating backup folder
            this.fileSystemWrapper.CreateDirectory(backupFolder);
            this.logger.LogInformation("Creates the intermediate back up before applying the baseline {BaselineName}", baseline.Name);

            var isBackUpSuccessful = true;
            // For non-LGPO templates the flag stays true, so only the non-LGPO backup decides the
            // result.
            if (BaselineHandler.LgpoTemplates.Contains(baseline.BaselineTemplateType))
            {
                isBackUpSuccessful = this.lgpoCommandExecutor.BackupLocalGroupPolicy(this.helper.GetLGPOPath(), backupFolder);

                // In case if request is for machine only policies, we want to remove user policies before future restore.
                if (!this.baselineConfiguration.IsActiveUserSession)
                {
                    // Without an active user session, each scope folder in the backup is reduced
                    // to machine policies, so a later rollback leaves user policies untouched.
                    var scopedList = this.fileSystemWrapper.GetDirectories(backupFolder);
                    foreach (var scopedFolder in scopedList)
                    {
                        this.lgpoCommandExecutor.ConvertToScopedOnlyLgpoFolder(scopedFolder, isUserScoped: false);
                    }
                }
            }

            // Taking intermediate back up of above non-LGPO settings
            isBackUpSuccessful = isBackUpSuccessful && this.nonLgpoExecutor.CreateIntermediateBackUp(baseline);

            // The backup folder is not deleted here, and a later attempt clears it at the start of
            // this method.
            if (!isBackUpSuccessful)
            {
                int errorCode = ErrorCodes.BackupFailed.ToInt();
                var errorMessage = $"Failed to take back up to {backupFolder}";
                await this.AddToBaselineListAsync(baseline, Status.FAILED_INSTALL, errorCode, errorMessage);
                await this.baselineStatusService.SaveStatusAsync(baseline, Status.FAILED_INSTALL, this.baselineConfiguration.IsActiveUserSession, isBaselineViaDsmFeatureEnabled: false, errorCode: errorCode, errorMessage: errorMessage).ConfigureAwait(false);
                await this.ResetHashInSampleSchedulerAsync().ConfigureAwait(false);
            }

            return isBackUpSuccessful;
        }

        /// <summary>
        /// Creates Master back up
        /// Always take the Master back up of User policies so that it can revert from "User" scoped to "Machine" scoped vice versa.
        /// </summary>
        /// <param name="request">baseline request</param>
        /// <returns>Task Object</returns>
        private async Task CreateMasterBackUpsAsync(BaselineRequest request)
        {
            if (!await this.lgpoCommandExecutor.CreateLgpoMasterBackupAsync(this.baselineConfiguration.IsActiveUserSession, true).ConfigureAwait(false))
            {
                await this.SaveFailureStatusToApiAsync(request, "Failed to take backup", ErrorCodes.BackupFailed);
                this.logger.LogError("Failed to execute the LGPO back up command");
            }

            if (!this.CallCommandExecutorBackUp())
            {
                await this.SaveFailureStatusToApiAsync(request, "Failed to take backup of Ini/Csv", ErrorCodes.BackupFailed);
                this.logger.LogError("Failed to execute the back up of Ini/Csv");
            }
        }

        /// <summary>
        /// Restore intermediate backup
        /// </summary>
        /// <param name="baseline">baseline</param>
        private void RestoreIntermediateBackUp(PayloadResult baseline)
        {
            this.logger.LogInformation("Rollbacks Admx, CSV and Inf policies of the baseline {baselineName}", baseline.Name);

            this.nonLgpoExecutor.RestoreIntermediateBackUp(baseline);
        }

        /// <summary>
        /// Call INonLgpoExecutor backupPolicies
        /// </summary>
        /// <returns>Boolean value corresponding with the back up is success or not</returns>
        private bool CallCommandExecutorBackUp()
        {
            return this.nonLgpoExecutor.BackupPolicies();
        }

        /// <summary>
        /// Set the status of deleted baseline
        /// </summary>
        /// <param name="payloadResults">paylaod result</param>
        /// <returns>Task Object</returns>
        private async Task SetStatusofDeletedBaselineAsync(List<PayloadResult> payloadResults)
        {
            // The query is deferred, so it runs again on each enumeration (once in Any and once in
            // the loop), each time over the same list.
            IEnumerable<PayloadResult> deletedBaselines = payloadResults.Where(payloadResult => payloadResult.IsDeleted);
            if (deletedBaselines.Any())
            {
                // Set before any baseline is applied, so a request that only removes baselines
                // still reaches successor navigation.
                this.isBaselineApplied = true;
                foreach (PayloadResult deletedBaseline in deletedBaselines)
                {
                    this.logger.LogDebug("Saving the deleted baseline {Name} to database", deletedBaseline.Name);
                    // The Removing status is saved with error code 0 and an empty message.
                    await this.baselineStatusService.SaveStatusAsync(deletedBaseline, Status.Removing, this.baselineConfiguration.IsActiveUserSession, false, 0, string.Empty).ConfigureAwait(false);
                }

                // The scheduler hash is reset once after all deleted baselines are saved, not once
                // per baseline.
                await this.ResetHashInSampleSchedulerAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Restores back up
        /// </summary>
        private void RestoreBackUp()
        {
            // The secedit databases are cleared only when machine policies are in scope; a
            // user-only run skips this.
            if (!this.baselineConfiguration.OnlyApplyUserSession)
            {
                this.logger.LogDebug("LGPOHandler :Start deleting secedit DB, force gpupdate, reverting to master backups");
                this.DeleteSecEditDatabase();
                this.DeleteSecEditDatabaseFromSysnative();
            }

            // Reset, then group policy update, then LGPO master restore, then non-LGPO restore;
            // the same order is used in UninstallBaselineAsync.
            this.ResetWindowsLocalGroupPolicy(this.baselineConfiguration.OnlyApplyUserSession);
            this.ExecuteGroupPolicyUpdate();

            // Restoring to Master back up
            this.RestoreLgpoMasterBackup();
            this.nonLgpoExecutor.RestorePolicies(this.baselineConfiguration.IsActiveUserSession, this.baselineConfiguration.OnlyApplyUserSession);
        }

        private async Task ApplyBaselineAsync(PayloadResult baseline)
        {
            var targetFolder = Path.Combine(this.helper.AgentBinaryPath, "Baseline");
            // For a baseline with UUID U, its policies come from Baseline\U and its intermediate
            // backup goes to Baseline\U_backup.
            var backupFolder = Path.Combine(targetFolder, baseline.BaselineUuid.ToString() + "_backup");

            // Step 1) Create a back up folder for the specific Baseline uuid
            if (!await this.CreateBaselineFolderandIntermediateBackUpAsync(baseline, backupFolder).ConfigureAwait(false))
            {
                return;
            }

            try
            {
                // Only LGPO templates run LGPO.exe. Non-LGPO settings are applied below whenever
                // metadata is present, so a baseline can use both steps.
                if (BaselineHandler.LgpoTemplates.Contains(baseline.BaselineTemplateType))
                {
                    // Step 2) Call Apply LGPO [To apply .pol setting]
                    var baselineFolder = Path.Combine(targetFolder, $"{baseline.BaselineUuid}");
                    this.ApplyLGPO(baselineFolder);
                }

                // Step 3) Calls INonLgpoExecutor. Applies .inf and .csv template files.
                if (baseline.MetadataCollection != null)
                {
                    this.nonLgpoExecutor.ApplyNonLgpo(baseline, this.baselineConfiguration.IsActiveUserSession, this.baselineConfiguration.OnlyApplyUserSession);
                }

                // Step 5) If all policies are succcessfully applied, saves status of those  baselines to LiteDB
                this.logger.LogInformation("Baseline {BaselineUuid} is successfully applied", baseline.BaselineUuid);
                // Set before the status save, so the request counts as having applied policies
                // even if that save throws and lands in the catch block.
                this.isBaselineApplied = true;

                var baselineStatus = await this.baselineStatusService.GetBaselineStatusAsync(baseline.BaselineUuid.ToString()).ConfigureAwait(false);
                // The stored status is read again right before the save and passed in with the
                // current configuration.
                await this.SaveSuccessStatusAsync(baseline, baselineStatus, this.baselineConfiguration).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Exception occurred while applying baseline uuid: {uuid}, Name: {}.", baseline.BaselineUuid, baseline.Name);

                // Step 6) If any of the policies fails to apply, saves status of those baselines to LiteDB as failed.
                await this.SaveFailureStatusAsync(baseline, this.baselineConfiguration.IsActiveUserSession, false, ex).ConfigureAwait(false);

                try
                {
                    // The rollback's own exceptions are logged and swallowed, so the folder
                    // cleanup below always runs and the next baseline is still processed.
                    this.RestoreIntermediateBackup(baseline, backupFolder);
                }
                catch (Exception restoreEx)
                {
                    this.logger.LogError(restoreEx, "Exception occurred while restoring the intermediate backup of baseline uuid: {uuid}, Name: {Name}.", baseline.BaselineUuid, baseline.Name);
                }
            }

            // Step 7) Finally cleanup and delete the baseline folder.
            this.logger.LogDebug("Deletes the baseline folder {BaselineUuid}", baseline.BaselineUuid);
            // Only the baseline's policy folder is deleted, on success or failure; the U_backup
            // folder stays until the next backup of the same baseline clears it.
            this.fileSystemWrapper.DeleteDirectory(Path.Combine(targetFolder, $"{baseline.BaselineUuid}"), true, false);
        }

        private async Task ClearFoldersAsync(BaselineRequest request)
        {
            // Folder cleanup is delegated entirely to the non-LGPO executor and runs after both
            // apply paths, before the final upload.
            await this.nonLgpoExecutor.ClearFoldersAsync(request).ConfigureAwait(false);
        }

        /// <summary>
        /// Adds deleted baselines to the server upload list
        /// </summary>
        /// <param name="payloadResults">payloadResults</param>
        /// <returns>Task Object</returns>
        private async Task AddDeletedBaselinesToStatusUploadListAsync(List<PayloadResult> payloadResults)
        {
            // Runs after the master restore and adds a Removing entry for each deleted baseline to
            // the main status list, which ApplyPolicyAsync uploads at its end. The device UUID is
            // fetched once for all of them.
            IEnumerable<PayloadResult> filteredBaseline = payloadResults.Where(baseline => baseline.IsDeleted);

            if (filteredBaseline.Any())
            {
                var deviceUUID = await this.baselineHelper.GetDeviceUUIDAsync();
                foreach (PayloadResult baseline in filteredBaseline)
                {
                    var model = new Baseline()
                    {
                        BaselineUuid = baseline.BaselineUuid,
                        Status = Status.Removing.ToInt(),
                        BaselineVersion = baseline.Version,
                        BaselineName = baseline.Name,
                        DeviceUUID = deviceUUID,
                    };

                    this.logger.LogDebug($"Add the deleted Baseline {{Name}} to the list to be updated to server", baseline.Name);
                    this.baselines.Add(model);
                }
            }
        }

        /// <summary>
        /// Copies the folder to a sibling named after the folder plus "_UserOnly" or "_MachineOnly"
        /// (for example, Baseline\U becomes Baseline\U_MachineOnly when isUserScoped is false),
        /// then converts each direct subfolder of the copy to the chosen scope. The source folder
        /// is not changed, and ApplyLGPO deletes the copy after LGPO.exe runs.
        /// </summary>
        private string GenerateScopedOnlyLgpoFolder(string targetFolder, bool isUserScoped)
        {
            // The variable on the next line holds the copy's path for either suffix, including
            // "UserOnly".
            var suffix = isUserScoped ? "UserOnly" : "MachineOnly";
            var machineOnlyFolder = targetFolder + "_" + suffix;

            this.logger.LogDebug("Creating {machineOnlyFolder} as a clone of {targetFolder} without the user scoped policies.", machineOnlyFolder, targetFolder);
            this.fileSystemWrapper.CopyDirectory(targetFolder, machineOnlyFolder);

            // lgpo policies are stored in 2 scoped dirs one for user and the other for machine
            var scopedFoldersList = this.fileSystemWrapper.GetDirectories(machineOnlyFolder);
            // Each direct subfolder is converted the same way, and the converter receives the
            // scope flag for every one.
            foreach (var scopedFolder in scopedFoldersList)
            {
                this.lgpoCommandExecutor.ConvertToScopedOnlyLgpoFolder(scopedFolder, isUserScoped);
            }

            // The returned path is the copy, which ApplyLGPO passes to LGPO.exe and later deletes.
            return machineOnlyFolder;
        }
    }
}
