/*
 * Keeps the stored per-baseline status records in step with the results of applying baselines, and
 * reads them back for the callers that decide what to apply. All reads and writes go through the
 * injected IBaselineStatusProvider. The save methods build or update a BaselineStatusModel from a
 * PayloadResult, the stored record and session flags, then hand it to the provider. Private
 * helpers work out the installed status, whether the install counts as user-session, and which
 * version was installed in a user session. They read the stored record's earlier state, so
 * SaveStatusAsync must call them before it overwrites that record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VELVEREN.Win32.BaselineGPO.Interface;
using Core.Model;
using Core.Model.Baseline;
using Core.Provider;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using VELVEREN.Win32.BaselineGPO.Model;

namespace VELVEREN.Win32.BaselineGPO.Helper
{
    public class BaselineStatusService : IBaselineStatusService
    {
        /// <summary>
        /// All reads and writes of stored baseline status go through this provider.
        /// </summary>
        private readonly IBaselineStatusProvider baselineStatusProvider;
        private readonly ILogger<BaselineStatusService> logger;
        /// <summary>
        /// Statuses that count as a successful apply. Both the filters and the user-session helpers
        /// test membership here.
        /// </summary>
        private static readonly HashSet<Status> AppliedStatuses = new HashSet<Status>()
        {
            Status.CONFIRMED_INSTALL,
            Status.InstalledInMachineSession,
            Status.InstalledInUserSession
        };

        /// <summary>
        /// The applied statuses plus FAILED_INSTALL. The reapply filter uses this set so that
        /// failed baselines are retried along with installed ones.
        /// </summary>
        private static readonly HashSet<Status> AppliedAndFailedStatuses = new HashSet<Status>()
        {
            Status.CONFIRMED_INSTALL,
            Status.InstalledInMachineSession,
            Status.InstalledInUserSession,
            Status.FAILED_INSTALL,
        };

        public BaselineStatusService(ILogger<BaselineStatusService> logger, IBaselineStatusProvider baselineStatusProvider)
        {
            this.baselineStatusProvider = baselineStatusProvider;
            this.logger = logger;
        }

        public Task<List<BaselineStatusModel>> GetBaselineStatusesAsync()
        {
            return baselineStatusProvider.GetBaselineStatusesAsync();
        }

        public Task<List<BaselineStatusModel>> GetNonRemovedBaselineStatusesAsync()
        {
            return baselineStatusProvider.GetNonRemovedBaselineStatusesAsync();
        }

        /// <summary>
        /// Maps each non-removed status record one-to-one onto a BaselineEntity. The stored
        /// HashType becomes HashAlgorithm and BaselineId becomes BaselineUuid. An empty store gives
        /// an empty list.
        /// </summary>
        public async Task<List<BaselineEntity>> GetBaselineDeviceStateEntityAsync()
        {
            var baselineStatuses = await GetNonRemovedBaselineStatusesAsync().ConfigureAwait(false);

            return baselineStatuses.Select(b => new BaselineEntity()
                {
                    BaselineUuid = b.BaselineId,
                    BaselineName = b.BaselineName,
                    Status = b.Status,
                    BaselineVersion = b.BaselineVersion,
                    BaselineHash = b.BaselineHash,
                    HasPrerequisiteFailures = b.HasPrerequisiteFailures,
                    HashAlgorithm = b.HashType
                })
                .ToList();
        }

        /// <summary>
        /// OnlyApplyUserSession is checked first and wins over Reapply. When neither filter
        /// applies, every stored record is returned, removed ones included.
        /// </summary>
        public async Task<List<BaselineStatusModel>> GetRelevantBaselineStatusesAsync(BaselineConfiguration baselineConfiguration)
        {
            logger.LogDebug(
                "Retrieving all known baselines from provider. Filtering for only baselines missing user session: {OnlyApplyUserSession}",
                baselineConfiguration.OnlyApplyUserSession);
            var baselineStatuses = await GetBaselineStatusesAsync().ConfigureAwait(false);

            if (baselineConfiguration.OnlyApplyUserSession)
            {
                logger.LogDebug(
                    "Filtering out baselines that were installed / removed / upgraded in no user session.");
                // Keeps only baselines that still need a user-session pass;
                // IsRelevantUserSessionBaseline holds the rule.
                return baselineStatuses.FindAll(IsRelevantUserSessionBaseline);
            }
            if (baselineConfiguration.Reapply && !baselineConfiguration.IsActiveUserSession)
            {
                logger.LogDebug(
                    "Filtering out installed baselines that have machine policies.");
                // A record with HasMachinePolicies null is kept, because null counts as true here.
                // For example, a FAILED_INSTALL record with null machine-policy info is returned,
                // while a CONFIRMED_INSTALL record with HasMachinePolicies false is dropped.
                return baselineStatuses.FindAll(x => AppliedAndFailedStatuses.Contains(x.Status) && (x.HasMachinePolicies ?? true));
            }
            return baselineStatuses;
        }

        public Task<BaselineStatusModel> GetBaselineStatusAsync(string baselineId)
        {
            return baselineStatusProvider.GetBaselineStatusAsync(baselineId);
        }

        /// <summary>
        /// Writes one fresh record per baseline, built from the matching payload and any stored
        /// record. Baselines without a payload are logged and skipped, and no record is written for
        /// them.
        /// </summary>
        public async Task SaveBaselineStatusesAsync(List<Model.Baseline> baselines, List<PayloadResult> payloadResults, bool ranInActiveUserSession, bool isBaselineViaDsmFeatureEnabled)
        {
            foreach (var baseline in baselines)
            {
                // Matching is by BaselineUuid. If several payloads share a UUID, Find takes the
                // first.
                var payloadResult = payloadResults.Find(p => p.BaselineUuid == baseline.BaselineUuid);
                if (payloadResult == null)
                {
                    logger.LogError("No payload found for BaselineUuid: {BaselineUuid}", baseline.BaselineUuid);
                    continue;
                }

                var baselineStatus = await baselineStatusProvider.GetBaselineStatusAsync(baseline.BaselineUuid.ToString()).ConfigureAwait(false);

                // The record is rebuilt rather than patched, so stored fields not set here do not
                // carry over. For example, prerequisite-failure data and LastReappliedDate are not
                // copied.
                var newBaselineStatus = new BaselineStatusModel
                {
                    // Use payload ID directly when present, otherwise fall back to the existing local record
                    Id = (payloadResult.Id != null ? payloadResult.Id.Value : (baselineStatus?.Id ?? 0)),
                    BaselineId = baseline.BaselineUuid,
                    BaselineName = baselineStatus?.BaselineName ?? payloadResult?.Name ?? string.Empty,
                    ErrorCode = baseline.ErrorCode,
                    ErrorMessage = baseline.ErrorMessage,
                    Status = (Status)baseline.Status,
                    BaselineType = payloadResult.BaselineTemplateType,
                    LastAppliedDate = DateTime.UtcNow,
                    RetryCount = baselineStatus != null && !IsLgpoError(baseline.ErrorCode) ? baselineStatus.RetryCount + 1 : 0,
                    ServerStatus = IsLgpoError(baseline.ErrorCode) ? Status.NotProcessed : Status.FAILED_INSTALL,
                    BaselineVersion = payloadResult.Version,
                    HashType = payloadResult.BlobHashAlgorithm,
                    BaselineHash = payloadResult.BlobHash ?? string.Empty,
                    InstalledInUserSession = ranInActiveUserSession,
                    HasMachinePolicies = payloadResult.HasMachinePolicies,
                    HasUserPolicies = payloadResult.HasUserPolicies,
                    UserSessionInstalledVersion = 0,
                    CreatedOn = isBaselineViaDsmFeatureEnabled ? (payloadResult.CreatedOn ?? baselineStatus?.CreatedOn) : null
                };

                await baselineStatusProvider.SaveBaselineStatusAsync(newBaselineStatus).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Marks prerequisite failures on stored records and creates NotStarted records for failing
        /// baselines that have no stored record yet. It then saves all stored records and new
        /// records in one batch call.
        /// </summary>
        public async Task SavePrerequisiteFailuresAsync(List<PayloadResult> baselines, Dictionary<Guid, PrerequisiteFailureModel> failures, bool ranInActiveUserSession, bool isBaselineViaDsmFeatureEnabled)
        {
            var baselineStatus = await baselineStatusProvider.GetBaselineStatusesAsync().ConfigureAwait(false);
            // ToDictionary throws ArgumentException if two stored records or two payloads share a
            // BaselineUuid, and then nothing is saved.
            var existingBaselineIds = baselineStatus.ToDictionary(x => x.BaselineId, x => x);

            var payloadsLookup = baselines.ToDictionary(x => x.BaselineUuid, x => x);

            // Only records with a failure entry are changed. Records without one keep their
            // existing prerequisite flags, since nothing here clears them.
            foreach (var status in baselineStatus)
            {
                if (failures.TryGetValue(status.BaselineId, out var failure))
                {
                    status.HasPrerequisiteFailures = true;
                    status.PrerequisiteFailureModel = failure;
                    // The failure model from the dictionary is attached directly, so setting
                    // FailedInUserSession here also changes the caller's dictionary entry.
                    status.PrerequisiteFailureModel.FailedInUserSession = ranInActiveUserSession;
                }
            }

            var newFailureItems = new List<BaselineStatusModel>();

            // lookup for new not yet installed baselines with prerequisite exceptions.
            foreach (var failure in failures)
            {
                // A failure for a baseline with neither a stored record nor a payload is dropped,
                // because there is no data to build a record from.
                if (!existingBaselineIds.ContainsKey(failure.Key) && payloadsLookup.TryGetValue(failure.Key, out var payload))
                {
                    failure.Value.FailedInUserSession = ranInActiveUserSession;

                    newFailureItems.Add(new BaselineStatusModel()
                    {
                        Id = payload.Id?.Value ?? 0,
                        BaselineId = payload.BaselineUuid,
                        BaselineName = payload.Name ?? string.Empty,
                        Status = Status.NotStarted,
                        BaselineType = payload.BaselineTemplateType,
                        LastAppliedDate = DateTime.UtcNow,
                        RetryCount = 0,
                        ServerStatus = Status.NotStarted,
                        BaselineVersion = payload.Version,
                        HashType = payload.BlobHashAlgorithm,
                        BaselineHash = payload.BlobHash,
                        InstalledInUserSession = ranInActiveUserSession,
                        HasMachinePolicies = payload.HasMachinePolicies,
                        HasUserPolicies = payload.HasUserPolicies,
                        HasPrerequisiteFailures = true,
                        PrerequisiteFailureModel = failure.Value,
                        UserSessionInstalledVersion = 0,
                        CreatedOn = isBaselineViaDsmFeatureEnabled ? payload.CreatedOn : null
                    });
                }
            }

            var failuresList = new List<BaselineStatusModel>();

            // Every stored record is re-saved, including those this call left unchanged.
            failuresList.AddRange(baselineStatus);
            failuresList.AddRange(newFailureItems);

            // The count is 0 only when the store is empty and no new failure records were built.
            // In that case no provider call is made.
            if (failuresList.Count > 0)
            {
                logger.LogDebug("Updating litedb with prerequisite errors {0}.", JsonConvert.SerializeObject(failuresList));
                await baselineStatusProvider.SaveBaselineStatusAsync(failuresList).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Upserts one baseline's status. A null payload returns without saving. The error code and
        /// message default to 0 and empty, so a call without them clears any earlier error on the
        /// record.
        /// </summary>
        public async Task SaveStatusAsync(PayloadResult payloadResult, Status status, bool ranInActiveUserSession, bool isBaselineViaDsmFeatureEnabled, int errorCode = 0, string errorMessage = "")
        {
            if (payloadResult == null)
            {
                return;
            }

            var baselineStatus = await baselineStatusProvider.GetBaselineStatusAsync(payloadResult.BaselineUuid.ToString()).ConfigureAwait(false);

            // Both helpers read the stored record's prior Status, version and session flags. They
            // must run before the assignments below overwrite those fields.
            bool installedInUserSession = FindInstalledInUserSession(payloadResult, baselineStatus, status, ranInActiveUserSession);

            int userSessionInstalledVersion = FindUserSessionInstalledVersion(payloadResult, baselineStatus, status, ranInActiveUserSession);

            if (baselineStatus == null)
            {
                // A new record starts with the payload Id, or 0, and its RetryCount keeps the
                // type's default.
                baselineStatus = new BaselineStatusModel
                {
                    Id = payloadResult.Id != null ? payloadResult.Id.Value : 0,
                    BaselineId = payloadResult.BaselineUuid
                };
            }

            // Unlike SaveBaselineStatusesAsync, the payload name always overwrites the stored one,
            // even when the payload name is null.
            baselineStatus.BaselineName = payloadResult.Name;
            baselineStatus.ErrorCode = errorCode;
            baselineStatus.ErrorMessage = errorMessage;
            baselineStatus.BaselineType = payloadResult.BaselineTemplateType;
            baselineStatus.LastAppliedDate = DateTime.UtcNow;
            baselineStatus.BaselineHash = payloadResult.BlobHash;
            baselineStatus.HashType = payloadResult.BlobHashAlgorithm;
            baselineStatus.BaselineVersion = payloadResult.Version;
            baselineStatus.HasMachinePolicies = payloadResult.HasMachinePolicies;
            baselineStatus.HasUserPolicies = payloadResult.HasUserPolicies;
            baselineStatus.InstalledInUserSession = installedInUserSession;
            baselineStatus.Status = status;
            // Records whether this run happened in an active user session, whatever
            // InstalledInUserSession was worked out to be.
            baselineStatus.ReappliedInUserSession = ranInActiveUserSession;
            baselineStatus.UserSessionInstalledVersion = userSessionInstalledVersion;

            /*
             * If baseline via DSM feature flag is false
             *   - Overwrite local time — always null.
             * If baseline via DSM feature flag is true
             *   - If payload gives a time, use it.
             *   - If payload gives nothing, keep the old local value.
             */

            if (isBaselineViaDsmFeatureEnabled && payloadResult.CreatedOn != null)
            {
                // With the feature on and a null payload time, neither branch runs, so a stored
                // CreatedOn is kept. A new record keeps the property's default.
                baselineStatus.CreatedOn = payloadResult.CreatedOn;
            }
            else if (!isBaselineViaDsmFeatureEnabled)
            {
                // Older agent or feature disabled: overwrite local time with null
                baselineStatus.CreatedOn = null;
            }

            // A successful apply or a confirmed removal clears any earlier prerequisite failure
            // along with its model.
            if (AppliedStatuses.Contains(status) || status == Status.CONFIRMED_REMOVAL)
            {
                if (baselineStatus.HasPrerequisiteFailures)
                {
                    baselineStatus.HasPrerequisiteFailures = false;
                    baselineStatus.PrerequisiteFailureModel = null;
                }
            }

            if (payloadResult.ReapplyStatus)
            {
                baselineStatus.LastReappliedDate = DateTime.UtcNow;
            }

            // This method never increments RetryCount; it only resets counts raised by
            // SaveBaselineStatusesAsync. For example, a stored count of 5 becomes 0 with
            // ServerStatus NotProcessed, while a count of 4 is left as is.
            if (baselineStatus.RetryCount > 4)
            {
                baselineStatus.RetryCount = 0;
                baselineStatus.ServerStatus = Status.NotProcessed;
            }

            await baselineStatusProvider.SaveBaselineStatusAsync(baselineStatus).ConfigureAwait(false);
        }

        public async Task SaveFailureStatusAsync(PayloadResult payloadResult, Exception exception, bool isActiveUserSession, bool isBaselineViaDsmFeatureEnabled, int errorCode, string errorMessage)
        {
            // The exception argument is not used; only the code and message are stored, with
            // status FAILED_INSTALL.
            await SaveStatusAsync(payloadResult, Status.FAILED_INSTALL, isActiveUserSession, isBaselineViaDsmFeatureEnabled, errorCode, errorMessage).ConfigureAwait(false);
        }

        /// <summary>
        /// Works out the success status under the no-user feature flag's rules, saves it with error
        /// code 0, and returns it so the caller can see the stored status.
        /// </summary>
        public async Task<Status> SaveSuccessStatusAsync(PayloadResult payloadResult, BaselineStatusModel baselineStatusModel, BaselineConfiguration baselineConfig)
        {
            var hasMachinePolicies = payloadResult.HasMachinePolicies;
            var hasUserPolicies = payloadResult.HasUserPolicies;

            Status status;
            if (baselineConfig.IsBaselineNoUserFeatureEnabled)
            {
                status = GetSuccessInstallationStatusNoUserEnabled(payloadResult, baselineStatusModel, baselineConfig, hasMachinePolicies, hasUserPolicies);
            }
            else
            {
                status = GetSuccessInstallationStatusNoUserDisabled(payloadResult, baselineStatusModel, baselineConfig, hasMachinePolicies);
            }

            await SaveStatusAsync(payloadResult, status, baselineConfig.IsActiveUserSession, baselineConfig.IsBaselineViaDsmFeatureEnabled, 0, "").ConfigureAwait(false);
            return status;
        }

        /// <summary>
        /// For each stored record with a matching payload, brings the local Id and hash in line
        /// with the server. A record is saved only if something changed.
        /// </summary>
        public async Task UpdateBaselineHashAndIdAsync(List<BaselineStatusModel> baselineStatusModels, List<PayloadResult> payloadResults)
        {
            foreach (var baselineStatusModel in baselineStatusModels)
            {
                var payloadResult = payloadResults.FirstOrDefault(baselinePayload => baselinePayload.BaselineUuid.Equals(baselineStatusModel.BaselineId));
                if (payloadResult != null)
                {
                    var shouldSaveModel = false;

                    // no longer needed, but using it as a data migration for older agents or in case it's missing
                    if (payloadResult.Id != null && payloadResult.Id.Value != baselineStatusModel.Id)
                    {
                        logger.LogWarning("Found a baseline with UUID: {0} with differing local and server IDs. DB ID: {1}, Server ID: {2}", baselineStatusModel.BaselineId, baselineStatusModel.Id, payloadResult.Id.Value);
                        // The record is deleted by UUID before being saved under the new Id. If
                        // the delete reports failure, an exception is thrown and the remaining
                        // models are not processed, but records saved earlier in the loop stay
                        // saved.
                        if (await baselineStatusProvider.DeleteBaselineStatusAsync(baselineStatusModel.BaselineId.ToString()).ConfigureAwait(false))
                        {
                            baselineStatusModel.Id = payloadResult.Id.Value;
                            shouldSaveModel = true;
                        }
                        else
                        {
                            logger.LogError("Unable to delete BaselineStatusModel from the db");
                            throw new InvalidOperationException("Unable to delete BaselineStatusModel from the db");
                        }
                    }

                    // Comparing value with the value at the point of the sync to make sure we are not updating newer versions
                    if (payloadResult.Version == baselineStatusModel.BaselineVersion
                        && !string.Equals(payloadResult.BlobHash, baselineStatusModel.BaselineHash, StringComparison.Ordinal))
                    {
                        logger.LogDebug("updating hash for baseline with UUID: {0}", baselineStatusModel.BaselineId);
                        baselineStatusModel.BaselineHash = payloadResult.BlobHash;
                        shouldSaveModel = true;
                    }

                    if (shouldSaveModel)
                    {
                        logger.LogDebug("Saving baseline with UUID: {0}, ID: {1}, Hash: {2}", baselineStatusModel.BaselineId, baselineStatusModel.Id, baselineStatusModel.BaselineHash);
                        await baselineStatusProvider.SaveBaselineStatusAsync(baselineStatusModel).ConfigureAwait(false);
                    }
                }
            }
        }

        /// <summary>
        /// Error codes 1002 and 1003 are the ones treated as LGPO errors. They change retry
        /// counting and the server status in SaveBaselineStatusesAsync.
        /// </summary>
        private bool IsLgpoError(int errorCode) => errorCode == 1003 || errorCode == 1002;

        /// <summary>
        /// Find status by baseline when no user policies is feature flag disabled.
        /// </summary>
        private Status GetSuccessInstallationStatusNoUserDisabled(PayloadResult baseline, BaselineStatusModel baselineStatus, BaselineConfiguration baselineConfig, bool hasMachinePolicies)
        {
            // A baseline with machine policies becomes InstalledInMachineSession; otherwise it is
            // CONFIRMED_INSTALL.
            logger.LogDebug("Baseline:{uuid} is installed.", baseline.BaselineUuid);
            Status status = Status.CONFIRMED_INSTALL;

            if (hasMachinePolicies)
            {
                status = Status.InstalledInMachineSession;
            }

            // On a normal reapply the stored status is kept, unless the stored status was
            // FAILED_INSTALL or ForceReapply is set. For example, a stored
            // InstalledInMachineSession on reapply stays InstalledInMachineSession even if the
            // payload no longer has machine policies.
            if (baselineStatus != null && !baselineConfig.ForceReapply && baselineConfig.Reapply && baselineStatus.Status != Status.FAILED_INSTALL)
            {
                logger.LogDebug("Baseline:{uuid} got re-applied, retaining the existing status.", baseline.BaselineUuid);
                status = baselineStatus.Status;
            }

            logger.LogDebug("Baseline:{uuid} setting installation status as {status}", baseline.BaselineUuid, status.ToString());

            return status;
        }

        /// <summary>
        /// Find status by baseline when no user policies is feature flag enabled.
        /// </summary>
        private Status GetSuccessInstallationStatusNoUserEnabled(PayloadResult baseline, BaselineStatusModel baselineStatus, BaselineConfiguration baselineConfig, bool hasMachinePolicies, bool hasUserPolicies)
        {
            logger.LogDebug("NoUserEnabled Baseline:{uuid} is installed when Active User Session is {IsActiveUserSession}, Only Apply User Session is {OnlyApplyUserSession} and Has Machine ({hasMachinePolicies}) and User ({hasUserPolicies})",
                baseline.BaselineUuid, baselineConfig.IsActiveUserSession, baselineConfig.OnlyApplyUserSession, hasMachinePolicies, hasUserPolicies);

            // Machine policies win over user policies. User policies give InstalledInUserSession
            // only in an active user session; otherwise the status is CONFIRMED_INSTALL.
            Status status = Status.CONFIRMED_INSTALL;

            if (hasMachinePolicies)
            {
                status = Status.InstalledInMachineSession;
            }
            else if (hasUserPolicies && baselineConfig.IsActiveUserSession)
            {
                status = Status.InstalledInUserSession;
            }

            // Without a stored record, or with ForceReapply set, the freshly computed status is
            // used as is.
            if (baselineStatus != null && !baselineConfig.ForceReapply)
            {
                // This covers a record earlier installed outside a user session, which is now in
                // an active session with user policies. For example, stored CONFIRMED_INSTALL with
                // InstalledInUserSession false and a payload with machine policies would otherwise
                // give InstalledInMachineSession, but becomes InstalledInUserSession.
                if (baselineConfig.IsActiveUserSession && hasUserPolicies && MachinePoliciesPreviouslySuccessfullyApplied(baselineStatus))
                {
                    logger.LogDebug(
                        "Baseline:{uuid} was earlier installed during no user session and and rebooted",
                        baseline.BaselineUuid);
                    status = Status.InstalledInUserSession;
                }
                else if (baselineConfig.OnlyApplyUserSession && !hasUserPolicies)
                {
                    logger.LogDebug("Baseline:{uuid} has no active user policies to apply during missing user policies only. Keeping previous status.", baseline.BaselineUuid);
                    status = baselineStatus.Status;
                }
                else if (baselineConfig.Reapply)
                {
                    // On reapply, a record with prerequisite failures takes the fresh status. A
                    // record without them keeps its stored status unless that status was
                    // FAILED_INSTALL.
                    if (baselineStatus.HasPrerequisiteFailures)
                    {
                        logger.LogDebug("Baseline:{BaselineUuid} got re-applied but earlier had prereq failures. So setting it to {Status}.", baseline.BaselineUuid, status);
                    }
                    else if (baselineStatus.Status != Status.FAILED_INSTALL)
                    {
                        logger.LogDebug("Baseline:{uuid} got re-applied, retaining the existing status.", baseline.BaselineUuid);
                        status = baselineStatus.Status;
                    }
                }
            }

            logger.LogDebug("Baseline:{uuid} setting installation status as {status}", baseline.BaselineUuid, status.ToString());

            return status;
        }

        /// <summary>
        /// True only when InstalledInUserSession is explicitly false and the stored status is
        /// CONFIRMED_INSTALL; a null flag gives false.
        /// </summary>
        private bool MachinePoliciesPreviouslySuccessfullyApplied(BaselineStatusModel baselineStatus)
        {
            if (baselineStatus.InstalledInUserSession != null && !baselineStatus.InstalledInUserSession.Value)
            {
                return baselineStatus.Status == Status.CONFIRMED_INSTALL;
            }

            return false;
        }

        /// <summary>
        /// Precedence makes this "(applied and (user policies, null counted as true, or either
        /// no-user-session condition)) or removed in no user session". So a removal case qualifies
        /// whatever its status.
        /// </summary>
        private static bool IsRelevantUserSessionBaseline(BaselineStatusModel s)
        {
            return AppliedStatuses.Contains(s.Status) &&
                    ((s.HasUserPolicies ?? true) ||
                     s.IsBaselineUpgradedInNoUserSession() ||
                     s.IsBaselineWithOnlyMachinePoliciesInstalledInNoUserSession())
                   || s.IsBaselineRemovedInNoUserSession();
        }

        /// <summary>
        /// True when a fresh install decision is needed: the payload version is newer, or the
        /// stored record failed, never started or was removed.
        /// </summary>
        private static bool IsUpdatedVersionOrPreviousFailureorRemoval(PayloadResult payloadResult, BaselineStatusModel baselineStatus)
        {
            return payloadResult.Version > baselineStatus.BaselineVersion || baselineStatus.Status == Status.FAILED_INSTALL || baselineStatus.Status == Status.NotStarted || baselineStatus.Status == Status.CONFIRMED_REMOVAL;
        }

        /// <summary>
        /// True when the same version was installed outside a user session and this run is in an
        /// active user session, so the install now counts as user-session.
        /// </summary>
        private static bool IsApplyOnlyUserSession(PayloadResult payloadResult, BaselineStatusModel baselineStatus, bool ranInActiveUserSession)
        {
            return payloadResult.Version == baselineStatus.BaselineVersion && baselineStatus.InstalledInUserSession == false && ranInActiveUserSession;
        }

        /// <summary>
        /// Starts from the current session flag and keeps the stored flag only for a non-first,
        /// applied, same-or-older version that is not the user-session-only case. For example,
        /// stored version 2 with flag false and CONFIRMED_INSTALL, with payload 2 in a user
        /// session, gives true; the same run outside a user session keeps false.
        /// </summary>
        private bool FindInstalledInUserSession(PayloadResult payloadResult, BaselineStatusModel baselineStatus, Status newStatus, bool ranInActiveUserSession)
        {
            var installedInUserSession = ranInActiveUserSession;
            if (AppliedStatuses.Contains(newStatus))
            {
                if (baselineStatus != null)
                {
                    if (!IsUpdatedVersionOrPreviousFailureorRemoval(payloadResult, baselineStatus)
                        && !IsApplyOnlyUserSession(payloadResult, baselineStatus, ranInActiveUserSession))
                    {
                        // A null stored flag counts as true here.
                        installedInUserSession = baselineStatus.InstalledInUserSession ?? true;
                    }
                }
            }

            return installedInUserSession;
        }

        /// <summary>
        /// Gives the version last installed in a user session. For example, a first apply of
        /// version 4 gives 4 in a user session and 0 outside one, and a removal of a record with a
        /// null user-session version and BaselineVersion 3 gives 3.
        /// </summary>
        private static int FindUserSessionInstalledVersion(PayloadResult payloadResult, BaselineStatusModel baselineStatus, Status newStatus, bool ranInActiveUserSession)
        {
            if (baselineStatus == null || baselineStatus.Status == Status.CONFIRMED_REMOVAL)
            {
                if (AppliedStatuses.Contains(newStatus))
                {
                    return ranInActiveUserSession ? payloadResult.Version : 0;
                }
            }

            if (baselineStatus != null)
            {
                if (newStatus == Status.CONFIRMED_REMOVAL)
                {
                    return baselineStatus.UserSessionInstalledVersion ?? baselineStatus.BaselineVersion;
                }

                if (AppliedStatuses.Contains(newStatus))
                {
                    // An applied status outside a user session keeps the stored user-session
                    // version, falling back to the stored BaselineVersion. For example, stored
                    // null and 3, with payload 4 in a machine session, gives 3.
                    return ranInActiveUserSession ? payloadResult.Version : baselineStatus.UserSessionInstalledVersion ?? baselineStatus.BaselineVersion;
                }
            }

            // Statuses other than applied or confirmed removal, such as FAILED_INSTALL, reset the
            // value to 0.
            return 0;
        }
    }
}
