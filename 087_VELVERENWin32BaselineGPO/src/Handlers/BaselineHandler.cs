/*
 * Serves as the shared base for a chain of baseline handlers. It reads reapply settings from the
 * registry, tracks the result of each baseline and reports those results to a server. Each derived
 * handler implements HandleRequestAsync and passes the same BaselineRequest on through
 * NavigateToSuccessorAsync, which picks one of two successors. While a request runs,
 * SaveSuccessStatusAsync, SaveFailureStatusAsync and AddToBaselineListAsync collect Baseline
 * entries into the protected baselines list, which must be assigned before they are called.
 * UploadBaselineStatusToApiAsync then either sends a V2 sample or serializes the entries and posts
 * them with retries, saving statuses locally if the post fails. Helpers for resetting local group
 * policy folders, deleting secedit databases and running gpupdate are shared with derived
 * handlers.
 */
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.BaselineGPO.Handlers.Interface;
using VELVEREN.Win32.BaselineGPO.Interface;
using VELVEREN.Win32.BaselineGPO.Model;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.RegistryManager;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using static EvviNo.Hub.Common.Constants;

namespace VELVEREN.Win32.BaselineGPO.Handlers
{
    /// <summary>
    /// Abstract link in a chain of handlers. Derived types decide what a request needs and call
    /// NavigateToSuccessorAsync to pass it on; the state and helpers below are shared by every
    /// link.
    /// </summary>
    public abstract class BaselineHandler : IBaselineHandler
    {
        #region "Properties"

        protected readonly IFileSystemWrapper fileSystemWrapper;
        protected readonly IHelper helper;
        private readonly ILogger<BaselineHandler> logger;
        protected readonly IBaselineSampleV2Reporter baselineSampleV2Reporter;
        protected readonly IBaselineHelper baselineHelper;
        protected readonly IBaselineStatusService baselineStatusService;
        protected readonly ISampleSchedulerProvider sampleSchedulerProvider;
        protected readonly IRegistryManager registryManager;

        /// <summary>
        /// Collects the Baseline entries built while a request is handled. It is null until
        /// assigned, so AddToBaselineListAsync and SaveSuccessStatusAsync need it set first.
        /// </summary>
        protected List<Baseline> baselines;

        #region Statuses
        protected static readonly List<Core.Model.BaselineTemplateType> LgpoTemplates = new() { Core.Model.BaselineTemplateType.LGPOCUSTOM, Core.Model.BaselineTemplateType.LGPOSEEDED};

        /// <summary>
        /// Stored statuses that IsBaselineVersionChanged ignores, so a pending or removed record
        /// never counts as a version change.
        /// </summary>
        protected static readonly List<Core.Model.Status> PendingOrRemovedStatuses = new()
        {
            Core.Model.Status.Pending_Install,
            Core.Model.Status.CONFIRMED_REMOVAL
        };

        /// <summary>
        /// Statuses treated as applied by IsBaselineAlreadyApplied, GetRelevantBaselinesAsync and
        /// HasVersionChangedInNoUserSession.
        /// </summary>
        protected static readonly List<Core.Model.Status> AppliedStatuses = new()
        {
            Core.Model.Status.CONFIRMED_INSTALL,
            Core.Model.Status.InstalledInMachineSession,
            Core.Model.Status.InstalledInUserSession
        };
        #endregion
        #region "Constructor"
        public BaselineHandler(ILogger<BaselineHandler> logger,
            IFileSystemWrapper fileSystemWrapper,
            IHelper helper,
            IRegistryManager registryManager,
            IBaselineSampleV2Reporter baselineSampleV2Reporter,
            IBaselineHelper baselineHelper,
            IBaselineStatusService baselineStatusService,
            ISampleSchedulerProvider sampleSchedulerProvider)
        {
            this.logger = logger;
            this.fileSystemWrapper = fileSystemWrapper;
            this.helper = helper;
            this.registryManager = registryManager;
            this.baselineSampleV2Reporter = baselineSampleV2Reporter;
            this.baselineHelper = baselineHelper;
            this.baselineStatusService = baselineStatusService;
            this.sampleSchedulerProvider = sampleSchedulerProvider;
        }
        #endregion

        /// <summary>
        /// Next handler for requests without non-LGPO baselines; null ends the chain at this
        /// handler.
        /// </summary>
        protected BaselineHandler? Successor { get; set; }
        /// <summary>
        /// Next handler used instead of Successor when the request contains non-LGPO baselines.
        /// </summary>
        protected BaselineHandler? NonLgpoSuccessor { get; set; }
        #endregion
        public abstract Task HandleRequestAsync(BaselineRequest request);

        public virtual void SetSuccessor(BaselineHandler handler)
        {
            this.Successor = handler;
        }

        public virtual void SetNonLgpoSuccessor(BaselineHandler handler)
        {
            this.NonLgpoSuccessor = handler;
        }

        /// <summary>
        /// Routes the request to exactly one successor, chosen by the flag. If the chosen successor
        /// is null, the call simply returns; the other successor is never tried as a fallback.
        /// </summary>
        public virtual async Task NavigateToSuccessorAsync(BaselineRequest request, bool containsNonLgpoBaseline = false)
        {
            if (!containsNonLgpoBaseline) // non-LGPO baseline are used when user session Feature is On
            {
                if (Successor is not null)
                {
                    logger.LogDebug("Calling the Successor to handle the further request");
                    await Successor.HandleRequestAsync(request).ConfigureAwait(false);
                }

                return;
            }

            if (NonLgpoSuccessor is not null)
            {
                logger.LogDebug("Calling the Alternate Successor to handle the further request");
                await NonLgpoSuccessor.HandleRequestAsync(request).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The default does nothing, so handlers that keep no installed state need not override it.
        /// </summary>
        public virtual Task UninstallBaselineAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Reads a non-negative integer from the reapply registry subkey. It returns null when the
        /// key name is empty, the subkey is missing, the value is absent or not an integer, or the
        /// value is negative; for example "15" gives 15, "-1" gives null and "abc" gives null.
        /// Registry errors are logged and also give null, so callers never see an exception.
        /// </summary>
        public virtual int? GetReApplyFeatureKeyValue(string reapplyKey)
        {
            int? reapplyKeyVal = null;
            try
            {
                if (!string.IsNullOrEmpty(reapplyKey))
                {
                    using (var baseRegistryKey = registryManager.OpenBaseKey())
                    using (var agentSysConfigKey = registryManager.OpenSubKey(baseRegistryKey, "SOFTWARE\\LANVAREN\\ReapplyBaseline\\"))
                    {
                        if (agentSysConfigKey is not null)
                        {
                            // Convert.ToString turns a missing (null) value into an empty string,
                            // which TryParse rejects, so the result stays null.
                            var regVal = Convert.ToString(registryManager.GetValue(agentSysConfigKey, reapplyKey));
                            if (int.TryParse(regVal, out int value) && value >= 0)
                            {
                                reapplyKeyVal = value;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Unable to get feature key value.");
            }
            return reapplyKeyVal;
        }

        public virtual bool IsReapplyConfigured()
        {
            // "intervalminutes" wins whenever it holds a valid value, even 0. For example,
            // intervalminutes=0 with interval=30 gives 0 and reapply counts as off; "interval" is
            // read only when "intervalminutes" yields null.
            var interval = GetReApplyFeatureKeyValue("intervalminutes") ?? GetReApplyFeatureKeyValue("interval");
            if (interval is null || interval == 0)
            {
                var message = interval is null ? "Baselines Reapply is not configured as no interval keys are set." : "Baselines Reapply is not configured as interval is explicitly set as 0.";
                logger.LogInformation(message);
                return false;
            }

            logger.LogInformation("Baselines Reapply is configured for the device.");
            return true;
        }

        /// <summary>
        /// Returns true only when a stored record exists, the payload status is Pending_Install or
        /// Failed, the new installation status is one of the three success statuses, and the
        /// payload version equals the stored BaselineVersion. For example, payload Failed at
        /// version 4 with stored version 4 and new status CONFIRMED_INSTALL gives true; stored
        /// version 3 gives false.
        /// </summary>
        private bool CanUploadBaselineCurrentStatusToConsole(PayloadResult baseline, BaselineStatusModel baselineStatus, Status installationStatus)
        {
            bool doesApplied = false;
            if (baselineStatus is null)
            {
                logger.LogDebug("Baseline:{UUID}, Name:{BaselineName}, - Baseline does not exist in LiteDB ", baseline.BaselineUuid, baseline.Name);
                return doesApplied;
            }

            logger.LogDebug("Baseline Installation Status on device for Baseline:{UUID}, Name:{BaselineName},PayloadStatus:{PayloadStatus} Previous Status: {Status} Current Status: {InstallationStatus}", baseline.BaselineUuid, baseline.Name, baseline.Status.ToString(), baselineStatus.Status.ToString(), installationStatus.ToString());
            List<Status> pendingOrFailedStatuses = [Status.Pending_Install, Status.Failed];
            List<Status> successStatuses = [Status.CONFIRMED_INSTALL, Status.InstalledInMachineSession, Status.InstalledInUserSession];
            if (pendingOrFailedStatuses.Contains(baseline.Status) && successStatuses.Contains(installationStatus))
            {
                doesApplied = baseline.Version.Equals(baselineStatus.BaselineVersion);
            }

            return doesApplied;
        }

        protected bool IsReapplyScheduled(BaselineRequest request)
        {
            // Short-circuit order keeps the registry read in IsReapplyConfigured from happening
            // unless the request asks for reapply.
            if (!request.Configuration.Reapply || !this.IsReapplyConfigured() || request.Baselines is null)
            {
                return false;
            }

            // A single Pending_Install payload blocks reapply for the whole request.
            if (request.Baselines.Exists(payloadResult => payloadResult.Status == Core.Model.Status.Pending_Install))
            {
                logger.LogWarning("Reapply Baseline: Cannot reapply because the baselines with pendingInstall exists");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies LastAppliedDate from the first stored record whose BaselineId matches each
        /// payload UUID. Payloads with no match keep their current date.
        /// </summary>
        protected void UpdateLastAppliedDate(List<PayloadResult> payloadResults, List<BaselineStatusModel> baselineStatusModels)
        {
            foreach (var payloadResult in payloadResults)
            {
                var baseline = baselineStatusModels.Find(baseline => baseline.BaselineId.Equals(payloadResult.BaselineUuid));
                if (baseline is not null)
                {
                    payloadResult.LastAppliedDate = baseline.LastAppliedDate;
                }
            }
        }

        /// <summary>
        /// Sets the same reapply flag on every payload in the request. A null request or a null
        /// baseline list leaves everything unchanged.
        /// </summary>
        protected void UpdateReapplyStatus(BaselineRequest request, bool shouldReapply)
        {
            if (request == null || request.Baselines == null)
            {
                return;
            }

            logger.LogDebug("Should reapply baselines {CanReapply}", shouldReapply);

            foreach (PayloadResult baseline in request.Baselines)
            {
                baseline.ReapplyStatus = shouldReapply;
            }
        }
        /// <summary>
        /// Uses the System32 cmd.exe when present and otherwise the SysWow64 one, then runs
        /// "gpupdate /force" hidden. Success is judged only by StartProcessHidden returning
        /// non-null. If neither path exists, nothing runs and nothing is logged.
        /// </summary>
        protected void ExecuteGroupPolicyUpdate()
        {
            string defaultCmdCommandPath = Environment.ExpandEnvironmentVariables("%systemroot%\\system32\\cmd.exe");
            string alternateCmdCommandPath = Environment.ExpandEnvironmentVariables("%systemroot%\\SysWow64\\cmd.exe");

            string? caseSensitiveCmdCommandPath = fileSystemWrapper.IsFileExists(defaultCmdCommandPath) ? defaultCmdCommandPath : alternateCmdCommandPath;

            if (fileSystemWrapper.IsFileExists(caseSensitiveCmdCommandPath))
            {
                bool isUpdateSuccessful = helper.StartProcessHidden(caseSensitiveCmdCommandPath, "/c gpupdate /force", false) is not null;
                logger.LogDebug("Is GPUpdate is successful : {isUpdateSuccessful}", isUpdateSuccessful);
            }
        }

        /// <summary>
        /// Deletion errors are logged and swallowed, so a locked or missing database never stops
        /// the caller.
        /// </summary>
        protected void DeleteSecEditDatabase()
        {
            string secdbFile = Environment.ExpandEnvironmentVariables("%windir%\\security\\database\\secedit.sdb");
            try
            {
                if (fileSystemWrapper.IsFileExists(secdbFile))
                {
                    logger.LogDebug("Deleting the secdb database file {secdbFile}", secdbFile);
                    fileSystemWrapper.DeleteFile(secdbFile);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to delete the sec edit database");
            }
        }

        protected void DeleteSecEditDatabaseFromSysnative()
        {
            // On a 64-bit OS, Sysnative lets a 32-bit process reach the real System32 folder
            // instead of the redirected SysWOW64 one; on 32-bit, System32 is used directly.
            string secdbFile = Path.Combine(Environment.ExpandEnvironmentVariables("%windir%"),
                                                                Environment.Is64BitOperatingSystem ? "Sysnative" : "System32", "Secedit.sdb");
            try
            {
                if (fileSystemWrapper.IsFileExists(secdbFile))
                {
                    logger.LogDebug("Deleting the Secedit database file from {secdbFile}", secdbFile);
                    fileSystemWrapper.DeleteFile(secdbFile);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to delete the Secedit database from {secdbFile}", secdbFile);
            }
        }

        /// <summary>
        /// Returns true at the first stored record that has a matching payload, is not pending or
        /// removed, and has a different version. For example, stored CONFIRMED_INSTALL at version 3
        /// with payload version 4 gives true, while stored Pending_Install at version 3 is skipped.
        /// Payloads with no stored record never count.
        /// </summary>
        protected bool IsBaselineVersionChanged(List<PayloadResult> payloadResults, List<BaselineStatusModel> baselines)
        {
            foreach (var baseline in baselines)
            {
                var payloadResult = payloadResults.Find((baselineStatus) => baselineStatus.BaselineUuid.Equals(baseline.BaselineId));
                if (payloadResult != null && !PendingOrRemovedStatuses.Contains(baseline.Status) && payloadResult.Version != baseline.BaselineVersion)
                {
                    logger.LogDebug("Version changed for Baseline Uuid: {Uuid}, Name: {Name}, Version: {Version}, New Version: {PayloadVersion}", payloadResult.BaselineUuid, payloadResult.Name, baseline.BaselineVersion, payloadResult.Version);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Deletes the Machine and User subfolders under both local GroupPolicy folders through
        /// Sysnative. With resetOnlyUserPolicies set, only the GroupPolicyUsers base is processed,
        /// but both of its subfolders are still removed.
        /// </summary>
        protected void ResetWindowsLocalGroupPolicy(bool resetOnlyUserPolicies)
        {
            string machineFolderPath = Environment.ExpandEnvironmentVariables("%WINDIR%\\Sysnative\\GroupPolicy");
            string userFolderPath = Environment.ExpandEnvironmentVariables("%WINDIR%\\Sysnative\\GroupPolicyUsers");

            string[] basePaths = [machineFolderPath, userFolderPath];
            string[] subfolders = ["Machine", "User"];

            foreach (var basePath in basePaths)
            {
                // Matching on the path suffix skips the machine folder, whose expanded path ends
                // in "Sysnative\GroupPolicy".
                if (resetOnlyUserPolicies && !basePath.EndsWith("Sysnative\\GroupPolicyUsers"))
                {
                    continue;
                }

                if (fileSystemWrapper.IsDirectoryExists(basePath))
                {
                    logger.LogDebug("Base Group Policy folder exists: {BasePath}", basePath);

                    foreach (var subfolder in subfolders)
                    {
                        var subfolderPath = Path.Combine(basePath, subfolder);
                        if (fileSystemWrapper.IsDirectoryExists(subfolderPath))
                        {
                            // Each subfolder is deleted on its own, so one failed delete is logged
                            // and the rest are still tried.
                            try
                            {
                                logger.LogDebug("Deleting Group Policy subfolder: {Subfolder}", subfolderPath);
                                fileSystemWrapper.DeleteDirectory(subfolderPath, true);
                            }
                            catch (Exception ex)
                            {
                                logger.LogError(ex, "Failed to delete Group Policy subfolder: {Subfolder}", subfolderPath);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Order matters here. A null list returns at once, and an empty list returns unless the
        /// no-user feature reports a prerequisite error. Plain reapply with nothing failed is then
        /// skipped. With the no-user feature on, a V2 sample replaces the payload upload.
        /// </summary>
        protected async Task UploadBaselineStatusToApiAsync(BaselineRequest request, List<Baseline> baselines)
        {
            //// Condition added to handle for prerequisite error cases.
            bool containsPrerequisiteError = request.Configuration.IsBaselineNoUserFeatureEnabled && request.Baselines?.Any(b => b.HasPrerequisiteError) == true;
            if (baselines == null || (baselines.Count == 0 && !containsPrerequisiteError))
            {
                return; // status shouldn't be sent if nothing is processed
            }

            if (ShouldSkipStatusUpdate(request, baselines))
            {
                logger.LogDebug("This is regular reapplying, there are no baselines to update status for. Hence status need not be updated to server.");
                return;
            }

            // With this feature on, the collected entries are not serialized; the sample reporter
            // sends its own data.
            if (request.Configuration.IsBaselineNoUserFeatureEnabled)
            {
                await SendBaselineV2Sample(request.Configuration).ConfigureAwait(false);
                return;
            }

            BaselineStatusPayload baselineStatusPayload = new()
            {
                Baselines = baselines,
            };

            string baselineStatusJson = JsonConvert.SerializeObject(baselineStatusPayload);
            logger.LogDebug("Baseline Status Payload {@Baselines}", baselineStatusJson);
            // The JSON string is passed along only so that it can be logged if every retry fails.
            await TryUpdateBaselineStatusAsync(baselineStatusPayload, baselineStatusJson, request, baselines).ConfigureAwait(false);
        }
        /// <summary>
        /// Later flags override earlier ones: OnlyApplyUserSession beats ForceReapply, which beats
        /// Reapply. For example, Reapply and ForceReapply both set give MultiUserForceReapply
        /// without tags; adding OnlyApplyUserSession gives ApplyOnlyMissingUserPolicies with tags.
        /// With no flag set, RegularApply is sent with tags.
        /// </summary>
        protected async Task SendBaselineV2Sample(BaselineConfiguration baselineConfig)
        {
            var shouldAddTags = true;
            BaselineSampleSource baselineSampleSource = BaselineSampleSource.RegularApply;

            if (baselineConfig.Reapply)
            {
                shouldAddTags = true; // For regular reapply enable fleet tags is called
                baselineSampleSource = BaselineSampleSource.Reapply; // Always heartbeat reapply will be used for regular reapply.
            }

            if (baselineConfig.ForceReapply)
            {
                shouldAddTags = false; // Since Force reapply is considered a full install we don't need to send the fleet tags
                baselineSampleSource = BaselineSampleSource.MultiUserForceReapply; // For force reapply we keep the baselineSampleSource = BASELINE_RELOAD;
            }

            if (baselineConfig.OnlyApplyUserSession)
            {
                shouldAddTags = true; // OnlyApplyUserSession is true only incase of user  session missing we call this methods
                baselineSampleSource = BaselineSampleSource.ApplyOnlyMissingUserPolicies;
            }

            // The source goes out as the enum member name, for example "Reapply".
            await baselineSampleV2Reporter.SendBaselineSamples(baselineSampleSource.ToString(), shouldAddTags).ConfigureAwait(false);
        }

        /// <summary>
        /// Looks for a stored record with the same UUID and an applied status; without one, or with
        /// no stored list, the result is false. Outside an active user session any applied record
        /// gives true. In an active user session the result is false only when
        /// InstalledInUserSession is explicitly false, so a baseline applied without a user session
        /// is applied again.
        /// </summary>
        protected bool IsBaselineAlreadyApplied(PayloadResult payloadResult, List<BaselineStatusModel>? baselineStatuses, bool isActiveUserSession)
        {
            if (baselineStatuses == null)
            {
                return false;
            }

            bool shouldApplyBaseline = false;
            BaselineStatusModel? baselineStatusModel = baselineStatuses.Find(x => x.BaselineId == payloadResult.BaselineUuid && AppliedStatuses.Contains(x.Status));
            if (baselineStatusModel is not null)
            {
                logger.LogDebug("Baseline {BaselineUuid}, {Name} has existing applied status : {Status} for Active User Session: {IsActiveUserSession}",
                    payloadResult.BaselineUuid, payloadResult.Name, baselineStatusModel.Status.ToString(), baselineStatusModel.InstalledInUserSession);

                shouldApplyBaseline = isActiveUserSession ? 
                    !baselineStatusModel.InstalledInUserSession.HasValue || baselineStatusModel.InstalledInUserSession.Value :
                    true;
            }

            return shouldApplyBaseline;
        }

        /// <summary>
        /// Starts from every stored status. OnlyApplyUserSession keeps records with user policies
        /// (unknown counts as yes) that are applied, or that are CONFIRMED_REMOVAL with
        /// InstalledInUserSession explicitly false. Otherwise, reapply outside an active user
        /// session keeps applied or failed records with machine policies (unknown counts as yes).
        /// OnlyApplyUserSession is checked first and wins when both apply.
        /// </summary>
        protected async Task<List<Core.Model.BaselineStatusModel>?> GetRelevantBaselinesAsync(BaselineConfiguration baselineConfig)
        {
            logger.LogDebug("Retrieving all known baselines from provider. Filtering for only baselines missing user session: {OnlyApplyUserSession}", baselineConfig.OnlyApplyUserSession);
            var baselineStatuses = await baselineStatusService.GetBaselineStatusesAsync().ConfigureAwait(false);
            var relevantBaselines = baselineStatuses;
            if (baselineConfig.OnlyApplyUserSession)
            {
                logger.LogDebug("Filtering out baselines with user policies that were installed in no user session.");
                relevantBaselines = baselineStatuses.FindAll(s => s.HasUserPolicies.GetValueOrDefault(true) &&
                                                            (AppliedStatuses.Contains(s.Status) || (s.Status == Core.Model.Status.CONFIRMED_REMOVAL && !s.InstalledInUserSession.GetValueOrDefault(true))));
            }
            else if (baselineConfig.Reapply && !baselineConfig.IsActiveUserSession)
            {
                logger.LogDebug("Filtering out installed baselines that have machine policies.");
                relevantBaselines = baselineStatuses.FindAll(x => baselineHelper.GetAppliedAndFailedStatuses().Contains(x.Status) && x.HasMachinePolicies.GetValueOrDefault(true));
            }

            return relevantBaselines;
        }

        /// <summary>
        /// With the no-user feature on, a BackupFailedOrLgpoMissing sample with tags is sent
        /// instead of uploading the collected entries.
        /// </summary>
        protected async Task UpdateFailuresToServerAsync(BaselineRequest request, List<Baseline> baselines)
        {
            if (request.Configuration.IsBaselineNoUserFeatureEnabled)
            {
                await baselineSampleV2Reporter.SendBaselineSamples(BaselineSampleSource.BackupFailedOrLgpoMissing.ToString(), true).ConfigureAwait(false);
            }
            else
            {                
                await UploadBaselineStatusToApiAsync(request, baselines).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Persists the failure first, then records it in the baselines list with Failed, then
        /// clears the sample hash. Every failure shares error code 1008 and a message built from
        /// the baseline name and the exception message.
        /// </summary>
        protected async Task SaveFailureStatusAsync(PayloadResult baseline, bool isActiveUserSession, bool isBaselineViaDsmFeatureEnabled, Exception exception)
        {
            const int errorCode = 1008;
            string errorMessage = $"Failed to apply Baseline {baseline.Name} - {exception.Message}";
            await baselineStatusService.SaveFailureStatusAsync(baseline, exception, isActiveUserSession, isBaselineViaDsmFeatureEnabled, errorCode, errorMessage).ConfigureAwait(false);
            await AddToBaselineListAsync(baseline, Core.Model.Status.Failed, errorCode, errorMessage).ConfigureAwait(false);
            await ResetHashInSampleSchedulerAsync().ConfigureAwait(false);
        }

        protected async Task SaveSuccessStatusAsync(PayloadResult baseline, BaselineStatusModel? baselineStatusModel, BaselineConfiguration baselineConfig)
        {
            // The service decides the final installation status, and that status is used for the
            // list entry below.
            var installationStatus = await baselineStatusService.SaveSuccessStatusAsync(baseline, baselineStatusModel, baselineConfig).ConfigureAwait(false);

            // Plain reapply adds no entry for a successful apply, so an unchanged reapply sends
            // nothing; a first apply or a forced reapply always adds one.
            if (!baselineConfig.Reapply || baselineConfig.ForceReapply)
            {
                await AddToBaselineListAsync(baseline, installationStatus, 0, string.Empty).ConfigureAwait(false);
            }

            // The existence check prevents a second entry for a baseline that already has one in
            // this request.
            bool isBaselineUpdated = baselines.Exists((baselinePayload) => baselinePayload.BaselineUuid.Equals(baseline.BaselineUuid));
            bool shouldUpdateBaselineCurrentStatusToConsole = CanUploadBaselineCurrentStatusToConsole(baseline, baselineStatusModel, installationStatus);

            // This code has been added for reapply scenario.
            // Considering scenario, baseline in consecutive boot is in pushed state, incase of any failure update so that we can get the updated status on console"
            if (!isBaselineUpdated && shouldUpdateBaselineCurrentStatusToConsole && baselineStatusModel is not null)
            {
                // This entry carries the previously stored status, not the new installation
                // status.
                await AddToBaselineListAsync(baseline, baselineStatusModel.Status, 0, string.Empty).ConfigureAwait(false);
            }
        }
        /// <summary>
        /// Fetches the device UUID on every call and stores the status as its integer value.
        /// Entries are appended, so calling twice for one baseline gives two entries.
        /// </summary>
        public async Task AddToBaselineListAsync(PayloadResult payloadResult, Core.Model.Status status, int errorCode, string errorMessage)
        {
            string deviceUUID = await baselineHelper.GetDeviceUUIDAsync();

            Baseline payload = new()
            {
                BaselineUuid = payloadResult.BaselineUuid,
                Status = (int)status,
                ErrorCode = errorCode,
                ErrorMessage = errorMessage,
                BaselineVersion = payloadResult.Version,
                BaselineName = payloadResult.Name,
                DeviceUUID = deviceUUID,
            };

            baselines.Add(payload);
        }

        /// <summary>
        /// LGPOSEEDED templates always count as having machine policies. Other templates need at
        /// least one metadata entry flagged with machine policies, and null metadata gives false.
        /// </summary>
        protected bool HasMachinePolicies(PayloadResult baseline)
        {
            if (baseline.BaselineTemplateType == Core.Model.BaselineTemplateType.LGPOSEEDED)
            {
                return true;
            }

            return baseline.MetadataCollection?.Exists(x => x.HasMachinePolicies) ?? false;
        }

        /// <summary>
        /// Outside LGPOSEEDED, only UEM metadata entries without machine policies count as user
        /// policies; null metadata gives false.
        /// </summary>
        protected bool HasUserPolicies(PayloadResult baseline)
        {
            if (baseline.BaselineTemplateType == Core.Model.BaselineTemplateType.LGPOSEEDED)
            {
                return true;
            }

            return baseline.MetadataCollection?.Exists(x => x.Type == GPOFileType.UEM && !x.HasMachinePolicies) ?? false;
        }

        protected async Task ResetHashInSampleSchedulerAsync()
        {
            var exisitngBaselineSampleSchedule = await sampleSchedulerProvider.GetSampleScheduleAsync(VELVEREN.Win32.Agent.Entity.SampleType.BASELINE.ToString()).ConfigureAwait(false);
            if (exisitngBaselineSampleSchedule is null)
            {
                logger.LogDebug("Sample scheduler is null");
                return;
            }

            //Assigning the hash value to string empty to post the sample even it same hash value to fix no sample sent problem.
            exisitngBaselineSampleSchedule.SampleHash = string.Empty;

            // The emptied hash is saved back to the stored schedule, so it takes effect for later
            // reads of the BASELINE schedule.
            await sampleSchedulerProvider.SaveSampleScheduleAsync(exisitngBaselineSampleSchedule).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns true at the first stored record that has a matching payload and is applied and
        /// upgraded in a no-user session. The logged version prefers UserSessionInstalledVersion
        /// and falls back to BaselineVersion.
        /// </summary>
        protected bool HasBaselineVersionChangedInNoUserSession(List<PayloadResult> payloadResults, List<BaselineStatusModel> baselines)
        {
            foreach (var baseline in baselines)
            {
                var payloadResult = payloadResults.Find((baselineStatus) => baselineStatus.BaselineUuid.Equals(baseline.BaselineId));
                if (payloadResult != null && HasVersionChangedInNoUserSession(baseline))
                {
                    int baselineVersion = baseline.UserSessionInstalledVersion ?? baseline.BaselineVersion;
                    logger.LogDebug("Revert of user policies is required. Baseline Uuid: {Uuid}, Name: {Name}, User Session installed Version : {Version}, Baseline Version: {PayloadVersion}", payloadResult.BaselineUuid, payloadResult.Name, baselineVersion, payloadResult.Version);
                    return true;
                }
            }

            return false;
        }

        private static bool HasVersionChangedInNoUserSession(BaselineStatusModel baseline)
        {
            return AppliedStatuses.Contains(baseline.Status) && baseline.IsBaselineUpgradedInNoUserSession();
        }

        /// <summary>
        /// Decides whether UploadBaselineStatusToApiAsync sends nothing. With the no-user feature
        /// on, reapply with no entries skips at once. Otherwise skipping needs plain reapply (not
        /// forced), no payload that is Failed or Pending_Install, and no collected entry with
        /// status 3 or 8. For example, reapply with every payload CONFIRMED_INSTALL and no such
        /// entries gives true.
        /// </summary>
        private bool ShouldSkipStatusUpdate(BaselineRequest request, List<Baseline> baselines)
        {
            if (request.Configuration.IsBaselineNoUserFeatureEnabled && request.Configuration.Reapply && baselines.Count == 0)
            {
                logger.LogDebug("BaselineNoUserFeatureFlag is enabled and reapply is true and there are no baselines to update status for. Skipping status update.");
                return true;
            }

            bool failureInPayload = request.Baselines!.Exists(payload => payload.Status.Equals(Core.Model.Status.Failed) || payload.Status.Equals(Core.Model.Status.Pending_Install));
            logger.LogDebug("Failure in payload detected: {FailureInPayload}", failureInPayload);

            // Entries hold status as an int, so the check compares integer values instead of
            // Status members.
            bool failureInBaselineStatus = baselines.Exists(baseline => baseline.Status.Equals(3) || baseline.Status.Equals(8));
            logger.LogDebug("Failure in baseline status detected: {FailureInBaselineStatus}", failureInBaselineStatus);

            return !failureInBaselineStatus && request.Configuration.Reapply && !request.Configuration.ForceReapply && !failureInPayload;
        }

        /// <summary>
        /// Posts through the helper's RetryAsync with a 300 ms delay and a count of 2. If it still
        /// fails, the error is logged and the statuses are saved locally instead of being rethrown,
        /// so the caller always finishes normally.
        /// </summary>
        private async Task TryUpdateBaselineStatusAsync(BaselineStatusPayload baselineStatusPayload, string baselineStatusJson, BaselineRequest request, List<Baseline> baseLines)
        {
            try
            {
                await baselineHelper.RetryAsync(
                    async () => await baselineHelper.UpdateBaselineStatusAsync(baselineStatusPayload).ConfigureAwait(false),
                    TimeSpan.FromMilliseconds(300),
                    2).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed updating the status payload. Baseline Status Payload: {@Baselines}. Setting Server_Status as FailedInstall and incrementing RetryCount", baselineStatusJson);
                await baselineStatusService.SaveBaselineStatusesAsync(baseLines, request.Baselines!, request.Configuration.IsActiveUserSession, request.Configuration.IsBaselineViaDsmFeatureEnabled).ConfigureAwait(false);
            }
        }
    }
}
