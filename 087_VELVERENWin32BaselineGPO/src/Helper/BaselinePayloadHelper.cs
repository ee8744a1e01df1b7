/*
 * Builds the request that tells the caller which baselines to apply. It uses either payloads
 * fetched from the server or zips cached on disk. Online paths fetch payloads or metadata and
 * compare them with the stored status records. Then, for each baseline, they download or reuse the
 * zip, extract it, split its files into _UEM, _inf and _csv folders, and merge multiple UEM XML
 * files per scope. Offline paths rebuild payloads from the status records and the cached copies in
 * Baseline\BaselineZip, after hash checks decide whether those copies can be used. Each successful
 * path ends by attaching the relevant status records and an LGPO availability check.
 */
namespace VELVEREN.Win32.BaselineGPO.Helper;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VELVEREN.Win32.BaselineGPO.CommandExecutor.Interface;
using VELVEREN.Win32.BaselineGPO.Interface;
using VELVEREN.Win32.BaselineGPO.Model;
using VELVEREN.Win32.BaselineGPO.Utilities.Uem;
using VELVEREN.Win32.Utilities.DownloadFileHelper;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.HashValidator;
using VELVEREN.Win32.Utilities.RegistryManager;
using VELVEREN.Win32.Utilities.UserInfo;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.IO;
using System.Xml;

public class BaselinePayloadHelper : IBaselinePayloadHelper
{
    /// <summary>
    /// Folder under the agent binary path that holds one extraction folder per baseline id. Beside
    /// each one sit the &lt;id&gt;_UEM, &lt;id&gt;_inf and &lt;id&gt;_csv folders, filled from the
    /// zip's metadata file.
    /// </summary>
    private const string BaselineFolder = "Baseline";
    /// <summary>
    /// Subfolder of Baseline that keeps a cached &lt;id&gt;.zip per baseline. The hash checks, the
    /// reuse of unchanged zips and the offline rebuild all read from here.
    /// </summary>
    private const string BaselineZipFolder = "BaselineZip";
    private readonly ILogger<BaselinePayloadHelper> logger;
    private readonly IHelper helper;
    private readonly IBaselineHelper baselineHelper;
    private readonly IBaselineStatusService baselineStatusService;
    private readonly ICompression compression;
    private readonly IDownloadFileHelper downloadFileHelper;
    private readonly IFileSystemWrapper fileSystemWrapper;
    private readonly IHashValidator hashValidator;
    private readonly ILgpoCommandExecutor lgpoCommandExecutor;
    private readonly IResourceFullUnassignmentRegistryManager resourceFullUnassignmentRegistryManager;
    private readonly IAccessTokenProvider accessTokenProvider;
    private readonly IUserProvider userProvider;

    public BaselinePayloadHelper(
        ILogger<BaselinePayloadHelper> logger,
        IHelper helper,
        IBaselineHelper baselineHelper,
        IBaselineStatusService baselineStatusService,
        ICompression compression,
        IDownloadFileHelper downloadFileHelper,
        IFileSystemWrapper fileSystemWrapper,
        IHashValidator hashValidator,
        ILgpoCommandExecutor lgpoCommandExecutor,
        IResourceFullUnassignmentRegistryManager resourceFullUnassignmentRegistryManager,
        IAccessTokenProvider accessTokenProvider,
        IUserProvider userProvider)
    {
        this.logger = logger;
        this.helper = helper;
        this.baselineHelper = baselineHelper;
        this.baselineStatusService = baselineStatusService;
        this.compression = compression;
        this.downloadFileHelper = downloadFileHelper;
        this.fileSystemWrapper = fileSystemWrapper;
        this.hashValidator = hashValidator;
        this.lgpoCommandExecutor = lgpoCommandExecutor;
        this.resourceFullUnassignmentRegistryManager = resourceFullUnassignmentRegistryManager;
        this.accessTokenProvider = accessTokenProvider;
        this.userProvider = userProvider;
    }
    /// <summary>
    /// Returns null whenever processing should stop: no allowed session, a fetch failure, no
    /// detected change, a failed payload step, no offline data, or any exception. Setting
    /// forceOffline skips the server, and it is the only case where a tampered-zip result is
    /// returned instead of null.
    /// </summary>
    public async Task<BaselineRequest> GetBaselineRequestAsync(BaselineConfiguration baselineConfiguration, bool forceOffline = false)
    {
        // Example: with IsActiveUserSession false and the no-user feature off, nothing runs. With
        // the feature on, processing continues even without a logged-in user.
        if (!baselineConfiguration.IsActiveUserSession && !baselineConfiguration.IsBaselineNoUserFeatureEnabled)
        {
            logger.LogWarning("Baselines are not processed since there is no user logged in");
            return null;
        }

        // OnlyApplyUserSession selects baselines changed during an earlier no-user session (see
        // FilterBaselineStatuses). With the no-user feature off, there is nothing for it to pick
        // up.
        if (baselineConfiguration.OnlyApplyUserSession && !baselineConfiguration.IsBaselineNoUserFeatureEnabled)
        {
            logger.LogWarning("Baselines are not processed since processing is for OnlyUserSession and NoUserSession feature is disabled");
            return null;
        }

        // All statuses are loaded here, including CONFIRMED_REMOVAL ones. Later steps filter them
        // as each one needs.
        var baselineStatuses = await baselineStatusService.GetBaselineStatusesAsync().ConfigureAwait(false);
        List<PayloadResult> payloadResults;
        try
        {
            // The server is contacted only when the run is not forced offline and
            // BaselineDownloadRequired returns true. Otherwise the cached zips are extracted and
            // reused.
            if (!forceOffline && BaselineDownloadRequired(baselineStatuses, baselineConfiguration))
            {
                logger.LogDebug("Retrieve the baseline payloads.");
                Baselines baselineMetadata = await baselineHelper.GetBaselinePayloadAsync().ConfigureAwait(false);
                if (baselineMetadata == null)
                {
                    logger.LogDebug("Error on fetching online payload. Exiting baseline processing");
                    return null;
                }

                // A null entity list becomes empty. The change check below then compares zero
                // server baselines against the stored ones.
                payloadResults = baselineMetadata.BaselineEntities ?? new();
                // Stored hashes and ids are updated from the server entries before the change
                // check and the downloads run.
                await baselineStatusService.UpdateBaselineHashAndIdAsync(baselineStatuses, payloadResults).ConfigureAwait(false);

                // Confirmed removals are excluded. A device whose only stored baselines were
                // removed is therefore not counted as holding baselines when the registry key is
                // decided.
                var desiredBaselineStatuses = baselineStatuses?.Where(x => x.Status != Status.CONFIRMED_REMOVAL);
                if (baselineConfiguration.IsBaselineNoUserFeatureEnabled)
                {
                    UpdateAllBaselinesUnassignedRegistryKey(desiredBaselineStatuses, payloadResults);
                }

                // Without Reapply, an unchanged server set ends processing here. With Reapply, the
                // payloads are processed even if nothing changed.
                if (!baselineConfiguration.Reapply
                    && !HasMetadataChangedBetweenDbAndServer(payloadResults, baselineStatuses))
                {
                    logger.LogInformation("No changes detected between baseline statuses from DB and payload results from server.");
                    return null;
                }

                logger.LogDebug("Processing the payload to extract the zip folder");
                // Downloads, extracts and merges each payload in place. This fills
                // MetadataCollection and the policy flags on the same PayloadResult objects used
                // below.
                if (!await ProcessPayloadsAsync(payloadResults, baselineStatuses, baselineConfiguration).ConfigureAwait(false))
                {
                    return null;
                }
            }
            else
            {
                logger.LogDebug("Retrieving locally stored baseline payloads.");
                // AreExistingBaselineZipsValid returns true when a cached zip is missing, lacks a
                // stored hash, or fails its hash check. A forced-offline run then reports
                // tampering instead of rebuilding from those zips.
                if (forceOffline && AreExistingBaselineZipsValid(baselineStatuses))
                {
                    return new BaselineRequest { IsBaselineZipTampered = true };
                }

                // A null result means nothing matched the filters, or some baseline's cached zip
                // could not be found, extracted or split.
                payloadResults = await GetOfflinePayloadResultsAsync(baselineStatuses, baselineConfiguration).ConfigureAwait(false);
                if (payloadResults == null)
                {
                    logger.LogDebug("There's no offline payload to apply.");
                    return null;
                }
            }

            // Flags are set for every payload here, including ones whose zip had no Metadata.json.
            // For those, MetadataCollection is empty, so the flags depend only on the template
            // type.
            foreach (PayloadResult payloadResult in payloadResults)
            {
                payloadResult.HasMachinePolicies = HasMachinePolicies(payloadResult);
                payloadResult.HasUserPolicies = HasUserPolicies(payloadResult);
            }

            // The attached status records come from a separate query filtered by the
            // configuration. The LGPO check uses the full list loaded above.
            BaselineRequest baselineRequest = new BaselineRequest
            {
                Baselines = payloadResults,
                Configuration = baselineConfiguration,
                BaselineStatusModels = await baselineStatusService.GetRelevantBaselineStatusesAsync(baselineConfiguration).ConfigureAwait(false),
                LgpoStatus = CheckLgpo(payloadResults, baselineStatuses),
            };

            return baselineRequest;
        }
        catch (Exception e)
        {
            logger.LogError(e, "Failed to reapply the baseline");
            return null;
        }
    }

    /// <summary>
    /// Used when desired baseline ids are supplied. Metadata is requested only for
    /// desiredBaselineUuids and compared against non-removed statuses. An empty id list yields a
    /// request with no baselines rather than null.
    /// </summary>
    public async Task<BaselineRequest> GetBaselineRequestIfDsmEnabledAsync(BaselineConfiguration baselineConfiguration, List<Guid> desiredBaselineUuids)
    {
        // Removed records are left out, so they feed neither the status map used for version
        // comparison nor the LGPO check.
        var baselineStatuses = await baselineStatusService.GetNonRemovedBaselineStatusesAsync().ConfigureAwait(false);

        try
        {
            var payloadResults = await GetOnlinePayloadResultsAsync(baselineStatuses, desiredBaselineUuids, baselineConfiguration).ConfigureAwait(false);
            if (payloadResults == null)
            {
                logger.LogError("Error while fetching online payload. Exiting baseline processing");
                return null;
            }

            return await PrepareBaselineRequest(baselineConfiguration, baselineStatuses, payloadResults).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            logger.LogError(e, "Failed to retrieve and process baseline metadata");
            return null;
        }
    }

    /// <summary>
    /// Reuses what is already on the device. If every relevant cached zip passes its checks,
    /// payloads are rebuilt offline. Otherwise, the desired ids cached for the current user are
    /// fetched again from the server to restore the zips.
    /// </summary>
    public async Task<BaselineRequest> GetBaselineRequestForExistingBaselinesAsync(BaselineConfiguration baselineConfiguration)
    {
        List<PayloadResult> payloadResults = null;

        // OnlyApplyUserSession needs the confirmed-removal records too, because
        // HasPayloadChangedInNoUserSession counts a removal made in a no-user session as a change.
        var baselineStatuses = baselineConfiguration.OnlyApplyUserSession
            ? await baselineStatusService.GetBaselineStatusesAsync().ConfigureAwait(false)
            : await baselineStatusService.GetNonRemovedBaselineStatusesAsync().ConfigureAwait(false);
        try
        {
            // A false result here means every installed or failed baseline has a present zip with
            // a stored hash that matches.
            if (!AreExistingBaselineZipsValid(baselineStatuses))
            {
                payloadResults = await GetOfflinePayloadResultsAsync(baselineStatuses, baselineConfiguration).ConfigureAwait(false);
                if (payloadResults == null)
                {
                    logger.LogDebug("There's no offline payload to apply.");
                    return null;
                }
            }
            else
            {
                // We already know that the zip tempering occurred. We retain the intended state from server for remediation.
                logger.LogError("Zip tampering detected when trying to apply baselines. Starting remediation.");

                // The desired set is looked up by the current user's id. A null result means no
                // cached state exists, and processing stops.
                string userId = await userProvider.GetUserUuidAsync().ConfigureAwait(false);
                var desiredBaselineUuids = await baselineHelper.GetDesiredBaselineUuidsForUserAsync(userId).ConfigureAwait(false);
                if (desiredBaselineUuids == null)
                {
                    logger.LogError("No cached desired baseline state found for user. Exiting baseline processing");
                    return null;
                }

                payloadResults = await GetOnlinePayloadResultsAsync(baselineStatuses, desiredBaselineUuids, baselineConfiguration).ConfigureAwait(false);
                if (payloadResults == null)
                {
                    logger.LogError("Error while fetching online payload. Exiting baseline processing");
                    return null;
                }
            }

            return await PrepareBaselineRequest(baselineConfiguration, baselineStatuses, payloadResults).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            logger.LogError(e, "Failed to retrieve and process baseline metadata");
            return null;
        }
    }

    /// <summary>
    /// Keeps the per-user Baselines unassigned registry key in step with the server. The key is
    /// deleted whenever the server lists any baseline, and set only when the server lists none
    /// while the device still has some. If both sides are null or empty, the key is left as it is.
    /// Example: zero server baselines and two stored ones sets the key.
    /// </summary>
    public void UpdateAllBaselinesUnassignedRegistryKey<TDeviceState, TDesiredState>(IEnumerable<TDeviceState> baselinesInDevice, IEnumerable<TDesiredState> desiredBaselines)
    {
        var hasDesiredBaselines = desiredBaselines?.Any() ?? false;
        var hasBaselinesInDevice = baselinesInDevice?.Any() ?? false;
        if (hasDesiredBaselines)
        {
            resourceFullUnassignmentRegistryManager.DeleteResourceUnassignedRegistryKeyForUser("Baselines");
            logger.LogDebug("Server baselines exist. Deleted unassigned baselines registry key if present.");
        }
        else if (hasBaselinesInDevice)
        {
            resourceFullUnassignmentRegistryManager.SetResourceUnassignedRegistryKeyForUser("Baselines");
            logger.LogDebug("No baselines from server, but local baselines exist. Registry key set.");
        }
    }

    /// <summary>
    /// Returns true as soon as one installed or failed baseline has no zip, no stored hash or
    /// algorithm, or a hash mismatch. Returns false when all checks pass, including when no
    /// baseline qualifies.
    /// </summary>
    public bool AreExistingBaselineZipsValid(List<BaselineStatusModel> baselineStatusModels)
    {
        var installedAndFailedBaselineStatusModels = GetInstalledAndFailedBaselineStatusModels(baselineStatusModels);
        // Each zip is looked up as Baseline\BaselineZip\<BaselineId>.zip under the agent binary
        // path.
        var zipFolder = Path.Combine(helper.AgentBinaryPath, BaselineFolder, BaselineZipFolder);
        foreach (var baselineStatusModel in installedAndFailedBaselineStatusModels)
        {
            logger.LogDebug("Baseline {BaselineName} exist in the database - Status: {Status}", baselineStatusModel.BaselineName, baselineStatusModel.Status.ToString());
            var zipPath = Path.Combine(zipFolder, baselineStatusModel.BaselineId + ".zip");
            if (!fileSystemWrapper.IsFileExists(zipPath))
            {
                logger.LogError("Zip validation: File does not exist {FileName} for baseline {BaselineName}", zipPath, baselineStatusModel.BaselineName);
                return true;
            }

            // A missing hash or HashAlgorithm.None counts as a failure, since the file cannot be
            // verified without them.
            if (baselineStatusModel.HashType == HashAlgorithm.None || string.IsNullOrEmpty(baselineStatusModel.BaselineHash))
            {
                logger.LogError("Zip validation: Baseline hash or the algorithm type does not exist for Baseline {BaselineName}", baselineStatusModel.BaselineName);
                return true;
            }

            if (!hashValidator.Validate(zipPath, baselineStatusModel.HashType, baselineStatusModel.BaselineHash))
            {
                logger.LogError("Zip validation: Hash validation failed for Baseline {BaselineName}", baselineStatusModel.BaselineName);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Shared ending for the desired-id paths. The debug log reduces each payload and status record
    /// to a single id|name|version|status string.
    /// </summary>
    private async Task<BaselineRequest> PrepareBaselineRequest(BaselineConfiguration baselineConfiguration, List<BaselineStatusModel> baselineStatuses, List<PayloadResult> payloadResults)
    {
        var baselineRequest = new BaselineRequest
        {
            Baselines = payloadResults,
            Configuration = baselineConfiguration,
            BaselineStatusModels = await baselineStatusService.GetRelevantBaselineStatusesAsync(baselineConfiguration).ConfigureAwait(false),
            LgpoStatus = CheckLgpo(payloadResults, baselineStatuses),
        };

        logger.LogDebug("BaselinesPayload : {Baselines}, BaselineStatusModels : {BaselineStatusModels}, Configuration : {Configuration} ", JsonConvert.SerializeObject(baselineRequest.Baselines?.Select(x => $"{x.BaselineUuid}|{x.Name}|{x.Version}|{x.Status}"))
            , JsonConvert.SerializeObject(baselineRequest.BaselineStatusModels?.Select(x => $"{x.BaselineId}|{x.BaselineName}|{x.BaselineVersion}|{x.Status}")), JsonConvert.SerializeObject(baselineRequest.Configuration));

        return baselineRequest;
    }

    /// <summary>
    /// Builds PayloadResults from server metadata for the given ids, then runs the full download
    /// and extract pipeline on them. Returns an empty list when there are no ids, and null when the
    /// metadata fetch or payload processing fails.
    /// </summary>
    private async Task<List<PayloadResult>> GetOnlinePayloadResultsAsync(
        List<BaselineStatusModel> baselineStatuses,
        List<Guid> desiredBaselineUuids,
        BaselineConfiguration baselineConfiguration)
    {
        if (!desiredBaselineUuids.Any())
        {
            return new List<PayloadResult>();
        }

        var metadataRequest = new BaselineMetadataRequest
        {
            BaselineUuids = desiredBaselineUuids,
            AccessToken = (await accessTokenProvider.GetTokenAsync().ConfigureAwait(false))?.Token
        };

        var metaDataCollection = await baselineHelper.GetBaselineMetadataAsync(metadataRequest).ConfigureAwait(false);
        if (metaDataCollection == null)
        {
            logger.LogDebug("Error on fetching online metadata. Exiting baseline processing");
            return null;
        }

        var payloadResults = metaDataCollection.Select(baseline =>
            new PayloadResult
            {
                BaselineUuid = baseline.BaselineUUID,
                Name = baseline.Name,
                Version = baseline.Version,
                BlobUri = string.IsNullOrEmpty(baseline.BlobUri) ? null : new Uri(baseline.BlobUri),
                BlobHash = baseline.BlobHash,
                BlobHashAlgorithm = baseline.BlobHashAlgorithm,
                BaselineTemplateType = baseline.BaselineTemplateType,
                CreatedOn = baseline.CreatedOn
            }).ToList();

        if (!await ProcessPayloadsAsync(payloadResults, baselineStatuses, baselineConfiguration).ConfigureAwait(false))
        {
            return null;
        }

        return payloadResults;
    }

    /// <summary>
    /// LGPO is required if the new payloads need it, or if any stored baseline of an LGPO-dependent
    /// type is in an applied status. When required, the executable at GetLGPOPath is validated and
    /// a readable message is attached on failure. When not required, IsValid is left false.
    /// </summary>
    private LgpoCheckResult CheckLgpo(List<PayloadResult> payloadResults, List<BaselineStatusModel> baselineStatuses)
    {
        var isLgpoRequiredForCurrentStatus = baselineStatuses?.Any(baselineStatusModel =>
                                                lgpoCommandExecutor.IsLgpoRequired(baselineStatusModel.BaselineType)
                                                && baselineHelper.GetAppliedStatuses().Contains(baselineStatusModel.Status)) ?? false;
        if (lgpoCommandExecutor.IsLgpoRequiredForRequest(payloadResults) || isLgpoRequiredForCurrentStatus)
        {
            var lgpoPath = helper.GetLGPOPath();
            var (isValid, errorCode) = lgpoCommandExecutor.ValidateLgpo(lgpoPath);
            return new LgpoCheckResult
            {
                IsRequired = true,
                IsValid = isValid,
                ErrorCode = errorCode,
                ErrorMessage = isValid ? null : GetErrorMessage(errorCode, lgpoPath)
            };
        }
        else
        {
            return new LgpoCheckResult { IsRequired = false, IsValid = false };
        }
    }

    /// <summary>
    /// Sorts both lists by their numeric Id, then pairs stored non-removed baselines with server
    /// entries position by position. Any difference in count, id, version or hash counts as a
    /// change, and so does a stored baseline that failed. Example: stored [Id 3 v1, Id 7 v2]
    /// against server [Id 3 v1, Id 7 v3] differ at index 1 by version.
    /// </summary>
    private bool HasMetadataChangedBetweenDbAndServer(List<PayloadResult> payloadResults, List<BaselineStatusModel> baselineStatuses)
    {
        // With no stored statuses at all, everything from the server is new.
        if (baselineStatuses == null || baselineStatuses.Count == 0)
        {
            return true;
        }

        var dbBaselines = baselineStatuses
            .Where(b => b.Status != Status.CONFIRMED_REMOVAL)
            .OrderBy(b => b.Id)
            .ToList();
        var serverBaselines = payloadResults
            .OrderBy(p => p.Id.Value)
            .ToList();

        if (dbBaselines.Count != serverBaselines.Count)
        {
            logger.LogDebug("The number of baselines in the database does not match the number of baselines on the server.");
            return true;
        }

        for (int i = 0; i < dbBaselines.Count; i++)
        {
            var dbBaseline = dbBaselines[i];
            var serverPayload = serverBaselines[i];

            if (dbBaseline.BaselineId != serverPayload.BaselineUuid)
            {
                logger.LogDebug("Baseline mismatch detected: DB BaselineUuid {DbBaselineUuid} does not match Server BaselineUuid {ServerBaselineUuid}", dbBaseline.BaselineId, serverPayload.BaselineUuid);
                return true;
            }

            if (dbBaseline.BaselineVersion != serverPayload.Version)
            {
                logger.LogDebug("Baseline mismatch detected: DB BaselineVersion {DbBaselineVersion} does not match Server Version {ServerVersion}", dbBaseline.BaselineVersion, serverPayload.Version);
                return true;
            }

            if (DoesBaselineNeedRetryDuringCommandProcessing(dbBaseline))
            {
                return true;
            }

            // Hashes are compared case-insensitively, so the same digest written in different
            // letter case counts as equal.
            if (!string.Equals(dbBaseline.BaselineHash, serverPayload.BlobHash, StringComparison.OrdinalIgnoreCase))
            {
                logger.LogDebug("Baseline mismatch detected: DB Hash {DbHash} does not match Server Hash {ServerHash}", dbBaseline.BaselineHash, serverPayload.BlobHash);
                return true;
            }
        }

        return false;
    }

    private bool DoesBaselineNeedRetryDuringCommandProcessing(BaselineStatusModel dbBaseline)
    {
        // Retry failed baselines during command processing, by considering it as drift.
        if (dbBaseline.Status == Status.Failed || dbBaseline.HasPrerequisiteFailures)
        {
            logger.LogDebug("Baseline {BaselineName} has failed previously, hence need to be considered as a drift.", dbBaseline.BaselineName);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Any exception while downloading or processing is logged and turned into false, so callers
    /// simply stop. This includes a duplicate BaselineId when the status map is built.
    /// </summary>
    private async Task<bool> ProcessPayloadsAsync(List<PayloadResult> payloadResults, List<BaselineStatusModel> baselineStatuses, BaselineConfiguration baselineConfiguration)
    {
        try
        {
            return await ProcessBaselinePayloadAsync(payloadResults, baselineStatuses, baselineConfiguration).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            logger.LogError(e, "Failed to download and process the baselines");
            return false;
        }
    }

    /// <summary>
    /// Decides between fetching from the server and reusing cached zips. OnlyApplyUserSession
    /// always reuses them. ForceReapply and any run without Reapply always fetch. A plain reapply
    /// fetches only when the BaselineZip folder is missing or AreExistingBaselineZipsValid reports
    /// a problem.
    /// </summary>
    private bool BaselineDownloadRequired(List<BaselineStatusModel> baselineStatusModels, BaselineConfiguration baselineConfiguration)
    {
        if (baselineConfiguration.OnlyApplyUserSession)
        {
            return false;
        }

        if (baselineConfiguration.ForceReapply)
        {
            return true;
        }

        if (!baselineConfiguration.Reapply)
        {
            return true;
        }

        var baselineZipFolder = Path.Combine(Path.Combine(helper.AgentBinaryPath, BaselineFolder), BaselineZipFolder);
        if (!fileSystemWrapper.IsDirectoryExists(baselineZipFolder))
        {
            logger.LogDebug("Reapply : Folder does not exist {BaselineZipFolder}", baselineZipFolder);
            return true;
        }

        return AreExistingBaselineZipsValid(baselineStatusModels);
    }

    /// <summary>
    /// Checks hashes where required, then handles each payload in order. Each payload is matched to
    /// its stored status by BaselineUuid so DownloadBlobAsync can reuse unchanged zips. Failed
    /// payloads get HasPrerequisiteError and their failure details are collected, while the method
    /// still returns true for the set.
    /// </summary>
    private async Task<bool> ProcessBaselinePayloadAsync(List<PayloadResult> payloadResults, List<BaselineStatusModel> baselineStatuses, BaselineConfiguration baselineConfiguration)
    {
        logger.LogDebug("Iterate the baseline list and download the blob for each one of it");
        if (payloadResults == null)
        {
            return false;
        }

        // User session case requires validating payload to avoid applying payload with no hash.
        var payloadVerification = await VerifyBaselinePayloadAsync(payloadResults, baselineConfiguration).ConfigureAwait(false);
        if (!payloadVerification)
        {
            return false;
        }

        // ToDictionary throws if two statuses share a BaselineId. A null list gives an empty map,
        // so no payload has a matching stored status.
        var baselineStatusMap = baselineStatuses?.ToDictionary(x => x.BaselineId, x => x) ?? new Dictionary<Guid, BaselineStatusModel>();

        logger.LogDebug("Start downloading baseline");
        var preprequisiteFailedBaselines = new Dictionary<Guid, PrerequisiteFailureModel>();
        foreach (var result in payloadResults)
        {
            BaselineStatusModel status = baselineStatusMap.TryGetValue(result.BaselineUuid, out BaselineStatusModel matchingStatus) ? matchingStatus : null;
            var (downloadFlag, prerequisiteFailureModel) = await DownloadBlobAsync(result, status, baselineConfiguration).ConfigureAwait(false);
            if (!downloadFlag)
            {
                // Keyed by BaselineUuid, so a second failing payload with the same id would make
                // Add throw.
                preprequisiteFailedBaselines.Add(result.BaselineUuid, prerequisiteFailureModel);
                result.HasPrerequisiteError = true;
            }
        }

        // In no-user mode, the collected failures are saved through the status service. In the
        // other mode, UploadBaselineStatus has already sent each failure to the server.
        if (baselineConfiguration.IsBaselineNoUserFeatureEnabled)
        {
            await baselineStatusService.SavePrerequisiteFailuresAsync(payloadResults, preprequisiteFailedBaselines, baselineConfiguration.IsActiveUserSession, baselineConfiguration.IsBaselineViaDsmFeatureEnabled).ConfigureAwait(false);
        }

        return true;
    }

    /// <summary>
    /// In no-user mode, no hash check is done here. In a plain reapply (not forced), every payload
    /// with an empty BlobHash is reported in one batch as FAILED_INSTALL with HashMissing, and the
    /// whole set is rejected, not just those baselines.
    /// </summary>
    private async Task<bool> VerifyBaselinePayloadAsync(List<PayloadResult> payloadResults, BaselineConfiguration baselineConfiguration)
    {
        // Hash is mandatory field during reapply scenario.
        if (baselineConfiguration.IsBaselineNoUserFeatureEnabled)
        {
            return true;
        }

        if (baselineConfiguration.Reapply && !baselineConfiguration.ForceReapply)
        {
            var baselines = new List<Baseline>();
            var deviceUuid = await baselineHelper.GetDeviceUUIDAsync().ConfigureAwait(false);
            foreach (var baseline in payloadResults.Where(result => string.IsNullOrEmpty(result.BlobHash)))
            {
                var errorMessage = "Failed to apply baseline due to hash missing";
                baselines.Add(new Baseline
                {
                    BaselineUuid = baseline.BaselineUuid,
                    ErrorCode = (int)ErrorCodes.HashMissing,
                    ErrorMessage = errorMessage,
                    Status = (int)Status.FAILED_INSTALL,
                    BaselineVersion = baseline.Version,
                    BaselineName = baseline.Name,
                    DeviceUUID = deviceUuid
                });
            }

            if (baselines.Any())
            {
                logger.LogError("Hash is missing for some of the baselines");
                await baselineHelper.UpdateBaselineStatusAsync(new BaselineStatusPayload { Baselines = baselines }).ConfigureAwait(false);
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Rebuilds payloads from stored status records and their cached zips, repeating the extract
    /// and split steps of the download path. A single missing zip, failed extraction or failed
    /// folder split aborts the whole set with null. When DSM mode is on, the result is ordered by
    /// CreatedOn.
    /// </summary>
    private async Task<List<PayloadResult>> GetOfflinePayloadResultsAsync(List<BaselineStatusModel> allBaselineStatuses, BaselineConfiguration baselineConfiguration)
    {
        var (baselineStatusesFiltered, hasProcessableBaselines) = FilterBaselineStatuses(allBaselineStatuses, baselineConfiguration);
        if (!hasProcessableBaselines)
        {
            return null;
        }

        var payloadResults = new List<PayloadResult>();
        var baselineFolder = Path.Combine(helper.AgentBinaryPath, BaselineFolder);
        foreach (var baseline in baselineStatusesFiltered)
        {
            var sourcePath = Path.Combine(baselineFolder, BaselineZipFolder, baseline.BaselineId + ".zip");
            var targetFolder = Path.Combine(baselineFolder, baseline.BaselineId.ToString());
            var uemTargetFolder = Path.Combine(baselineFolder, baseline.BaselineId + "_UEM");
            var infTargetFolder = Path.Combine(baselineFolder, baseline.BaselineId + "_inf");
            var csvTargetFolder =
                Path.Combine(baselineFolder, baseline.BaselineId + "_csv");

            if (!fileSystemWrapper.IsFileExists(sourcePath))
            {
                logger.LogError("Failed to find the offline zip to reapply the baselines");
                return null;
            }

            // The extraction folder is recreated empty, so files from an earlier version cannot
            // mix with this zip's contents.
            if (fileSystemWrapper.IsDirectoryExists(targetFolder))
            {
                fileSystemWrapper.DeleteDirectory(targetFolder, true);
            }

            fileSystemWrapper.CreateDirectory(targetFolder);
            // The zip is copied, not moved. The cached copy in BaselineZip therefore stays
            // available for later hash checks.
            fileSystemWrapper.CopyFile(sourcePath, Path.Combine(targetFolder, baseline.BaselineId + ".zip"), true);

            if (!ExtractOfflineZipFile(targetFolder))
            {
                logger.LogError("Failed to extract offline zip to reapply the baselines");
                return null;
            }

            // Fields come from the stored record. Every offline payload gets ReapplyStatus true
            // and BaselineAppliedStatus false.
            PayloadResult payloadResult = new PayloadResult
            {
                BaselineUuid = baseline.BaselineId,
                BaselineAppliedStatus = false,
                BaselineTemplateType = baseline.BaselineType,
                Name = baseline.BaselineName,
                ReapplyStatus = true,
                BlobHashAlgorithm = baseline.HashType,
                BlobHash = baseline.BaselineHash,
                LastAppliedDate = baseline.LastAppliedDate,
                Version = baseline.BaselineVersion,
                Status = baseline.Status,
                Id = new IdValue { Value = baseline.Id },
                CreatedOn = baseline.CreatedOn
            };

            if (baselineHelper.ContainsMetadataFile(targetFolder))
            {
                string jsonContent = fileSystemWrapper.ReadAllText(Path.Combine(targetFolder, "Metadata.json"));
                // Each metadata entry names one file and its GPOFileType. Entries of other types
                // are not split into a folder.
                var metaDataCollection = JsonConvert.DeserializeObject<List<Metadata>>(jsonContent);

                foreach (var metadata in metaDataCollection)
                {
                    switch (metadata.Type)
                    {
                        case GPOFileType.UEM:
                            logger.LogDebug("Uem file exists");
                            // A failed split aborts the offline set here, while the download path
                            // ignores the same result.
                            if (!baselineHelper.CreateFolderForGPOFileType(targetFolder, uemTargetFolder, metadata.Name))
                            {
                                return null;
                            }

                            break;

                        case GPOFileType.INF:
                            logger.LogDebug("INf file exists");
                            if (!baselineHelper.CreateFolderForGPOFileType(targetFolder, infTargetFolder, metadata.Name))
                            {
                                return null;
                            }

                            break;

                        case GPOFileType.CSV:
                            logger.LogDebug("CSV file exists");
                            if (!baselineHelper.CreateFolderForGPOFileType(targetFolder, csvTargetFolder, metadata.Name))
                            {
                                return null;
                            }

                            break;
                    }
                }

                // UEM entries may be merged into one per scope. The collection is then replaced by
                // the merged entries followed by all non-UEM ones.
                var mergedMetadataCollection = await MergeAdmxXmlFilesAsync(metaDataCollection, payloadResult.BaselineUuid.ToString()).ConfigureAwait(false);
                payloadResult.MetadataCollection = ConsolidateMetadataCollection(mergedMetadataCollection, metaDataCollection);
                payloadResult.HasMachinePolicies = HasMachinePolicies(payloadResult);
                payloadResult.HasUserPolicies = HasUserPolicies(payloadResult);
                logger.LogDebug("MetadataCollection is {MetadataCollection}", payloadResult.MetadataCollection);
            }

            payloadResults.Add(payloadResult);
        }

        // Sort by CreatedOn for DSM
        if (baselineConfiguration.IsBaselineViaDsmFeatureEnabled)
        {
            return payloadResults.OrderBy(p => p.CreatedOn).ToList();
        }

        return payloadResults;
    }

    /// <summary>
    /// Chooses which stored baselines to rebuild offline. The bool is false only in an
    /// OnlyApplyUserSession run with no change from a no-user session, which makes the caller
    /// return null.
    /// </summary>
    private (IEnumerable<BaselineStatusModel> BaselineStatuses, bool Ok) FilterBaselineStatuses(
        List<BaselineStatusModel> allBaselineStatuses,
        BaselineConfiguration baselineConfiguration)
    {
        var installedAndFailedBaselineStatusModels = GetInstalledAndFailedBaselineStatusModels(allBaselineStatuses);
        var appliedStatuses = baselineHelper.GetAppliedStatuses();

        if (baselineConfiguration.OnlyApplyUserSession)
        {
            if (HasPayloadChangedInNoUserSession(allBaselineStatuses, appliedStatuses))
            {
                logger.LogDebug("OnlyApplyUserSession is enabled, and baseline payload has changed in previous no-user session.");
                return GetOnlyApplyUserSessionPayload(allBaselineStatuses, appliedStatuses);
            }
            else
            {
                logger.LogDebug("OnlyApplyUserSession is enabled, but baseline payload has not changed in previous no-user session.");
                return (Enumerable.Empty<BaselineStatusModel>(), false);
            }
        }

        if (baselineConfiguration.Reapply && !baselineConfiguration.IsActiveUserSession)
        {
            // Without a user session, only baselines with machine policies are kept. An unknown
            // flag (null) counts as having them.
            return (installedAndFailedBaselineStatusModels.Where(s => s.HasMachinePolicies ?? true), true);
        }

        return (installedAndFailedBaselineStatusModels, true);
    }

    private static (IEnumerable<BaselineStatusModel> BaselineStatuses, bool Ok) GetOnlyApplyUserSessionPayload(
        List<BaselineStatusModel> allBaselineStatuses,
        HashSet<Status> appliedStatuses)
    {
        // Keeps applied baselines that have user policies (null counts as yes), were upgraded
        // during a no-user session, or were installed there with machine policies only.
        return (
            allBaselineStatuses.Where(s => appliedStatuses.Contains(s.Status)
                    && ((s.HasUserPolicies ?? true)
                    || s.IsBaselineUpgradedInNoUserSession()
                    || s.IsBaselineWithOnlyMachinePoliciesInstalledInNoUserSession())),
            true);
    }

    private static bool HasPayloadChangedInNoUserSession(IEnumerable<BaselineStatusModel> allBaselineStatuses, HashSet<Status> appliedStatuses)
    {
        // True if any baseline was installed outside a user session and is either applied or
        // confirmed removed. A null InstalledInUserSession counts as in-session. Example: one
        // record with InstalledInUserSession false and CONFIRMED_REMOVAL is enough.
        return allBaselineStatuses.Any(x =>
                                        !x.InstalledInUserSession.GetValueOrDefault(true)
                                        && (appliedStatuses.Contains(x.Status) || x.Status == Status.CONFIRMED_REMOVAL));
    }

    /// <summary>
    /// Prepares one payload on disk in this order: make sure its folder exists, get the zip,
    /// extract it, split files by type, and merge the UEM XML. Folder, download and extract
    /// failures return false with a failure model for the caller to collect.
    /// </summary>
    private async Task<(bool Ok, PrerequisiteFailureModel Failure)> DownloadBlobAsync(PayloadResult response, BaselineStatusModel status, BaselineConfiguration baselineConfiguration)
    {
        try
        {
            var baselineFolder = Path.Combine(helper.AgentBinaryPath, BaselineFolder);
            var targetFolder = Path.Combine(baselineFolder, response.BaselineUuid.ToString());
            var uemTargetFolder = Path.Combine(baselineFolder, response.BaselineUuid + "_UEM");
            var infTargetFolder = Path.Combine(baselineFolder, response.BaselineUuid + "_inf");
            var csvTargetFolder =
                Path.Combine(baselineFolder, response.BaselineUuid + "_csv");

            logger.LogDebug("Target folder to download the baseline is {TargetFolder}. Create the folder if it does not exist.", targetFolder);
            var (ok, failure) = await CreateFolder(response, targetFolder, baselineConfiguration).ConfigureAwait(false);
            if (!ok)
            {
                return (ok, failure);
            }

            // Downloads when the stored version differs from the payload version, or when the
            // helper reports no downloaded zip for this id. A missing status gives null, which
            // differs from any set version. Otherwise the cached zip is copied from BaselineZip.
            if (status?.BaselineVersion != response.Version || !await baselineHelper.IsBaselineZipAlreadyDownloadedAsync(response.BaselineUuid.ToString()))
            {
                var (downloadOk, downloadFailure) = await DownloadBlob(response, targetFolder, baselineConfiguration).ConfigureAwait(false);
                if (!downloadOk)
                {
                    return (downloadOk, downloadFailure);
                }

                // Runs only after a successful download, passing the payload and the Baseline
                // folder to the helper.
                baselineHelper.CopyZipFile(response, baselineFolder);
            }
            else
            {
                logger.LogDebug("Baseline zip file already exists and hash matches, skipping download for {BaselineUuid}", response.BaselineUuid);
                var sourceZipPath = Path.Combine(baselineFolder, BaselineZipFolder, response.BaselineUuid + ".zip");
                var targetZipPath = Path.Combine(targetFolder, response.BaselineUuid + ".zip");
                fileSystemWrapper.CopyFile(sourceZipPath, targetZipPath, true);
            }

            var (zipOk, zipFailure) = await ExtractZipFile(response, targetFolder, baselineConfiguration).ConfigureAwait(false);
            if (!zipOk)
            {
                return (zipOk, zipFailure);
            }

            if (baselineHelper.ContainsMetadataFile(targetFolder))
            {
                string jsonContent = fileSystemWrapper.ReadAllText(Path.Combine(targetFolder, "Metadata.json"));
                var metaDataCollection = JsonConvert.DeserializeObject<List<Metadata>>(jsonContent);
                foreach (var metadata in metaDataCollection)
                {
                    switch (metadata.Type)
                    {
                        case GPOFileType.UEM:
                            logger.LogDebug("Uem file exists");
                            baselineHelper.CreateFolderForGPOFileType(targetFolder, uemTargetFolder, metadata.Name);
                            break;

                        case GPOFileType.INF:
                            logger.LogDebug("INf file exists");
                            baselineHelper.CreateFolderForGPOFileType(targetFolder, infTargetFolder, metadata.Name);
                            break;

                        case GPOFileType.CSV:
                            logger.LogDebug("CSV file exists");
                            baselineHelper.CreateFolderForGPOFileType(targetFolder, csvTargetFolder, metadata.Name);
                            break;
                    }
                }

                var mergedMetadataCollection = await MergeAdmxXmlFilesAsync(metaDataCollection, response.BaselineUuid.ToString()).ConfigureAwait(false);
                response.MetadataCollection = ConsolidateMetadataCollection(mergedMetadataCollection, metaDataCollection);
                response.HasMachinePolicies = HasMachinePolicies(response);
                response.HasUserPolicies = HasUserPolicies(response);
                logger.LogDebug("MetadataCollection is {MetadataCollection}", response.MetadataCollection);
            }

            return (true, null);
        }
        catch (Exception e)
        {
            var errorMessage = $"Failed to process the blob associated with baseline";
            logger.LogError(e, errorMessage);
            // An unexpected error is saved through the status service as FAILED_INSTALL with
            // FailedToApplyBaseline. Outside no-user mode, it is also reported to the server.
            await baselineStatusService.SaveStatusAsync(response, Status.FAILED_INSTALL, baselineConfiguration.IsActiveUserSession, baselineConfiguration.IsBaselineViaDsmFeatureEnabled, (int)ErrorCodes.FailedToApplyBaseline, errorMessage).ConfigureAwait(false);
            await UploadBaselineStatus(response, Status.FAILED_INSTALL, ErrorCodes.FailedToApplyBaseline, errorMessage, baselineConfiguration).ConfigureAwait(false);
        }

        return (true, null);
    }
    /// <summary>
    /// Reports one baseline's status to the server. It is skipped in no-user mode, where failures
    /// go through the status service instead.
    /// </summary>
    private async Task UploadBaselineStatus(PayloadResult payloadResult, Status status, ErrorCodes errorCode, string errorMessage, BaselineConfiguration baselineConfiguration)
    {
        if (baselineConfiguration.IsBaselineNoUserFeatureEnabled)
        {
            return;
        }

        var deviceuuid = await baselineHelper.GetDeviceUUIDAsync();
        var baselines = new List<Baseline>();
        baselines.Add(
            new Baseline
            {
                BaselineUuid = payloadResult.BaselineUuid,
                Status = (int)status,
                ErrorMessage = errorMessage,
                ErrorCode = (int)errorCode,
                BaselineVersion = payloadResult.Version,
                BaselineName = payloadResult.Name,
                DeviceUUID = deviceuuid
            });

        await baselineHelper.UpdateBaselineStatusAsync(new BaselineStatusPayload { Baselines = baselines }).ConfigureAwait(false);
    }
    /// <summary>
    /// Creates the folder only if it is missing. A creation error is reported and turned into a
    /// FailedToCreateBaselineFolders failure.
    /// </summary>
    private async Task<(bool Ok, PrerequisiteFailureModel Failure)> CreateFolder(PayloadResult response, string targetFolder, BaselineConfiguration baselineConfiguration)
    {
        if (!fileSystemWrapper.IsDirectoryExists(targetFolder))
        {
            try
            {
                fileSystemWrapper.CreateDirectory(targetFolder);
            }
            catch (Exception e)
            {
                var errorMessage = "Failed to create folder " + targetFolder + " for baseline " + response.Name;
                logger.LogError(e, "An error occurred when creating folder: {Message}", errorMessage);
                await UploadBaselineStatus(response, Status.FAILED_INSTALL, ErrorCodes.FailedToCreateBaselineFolders, errorMessage, baselineConfiguration).ConfigureAwait(false);
                var prerequisiteFailure = new PrerequisiteFailureModel
                {
                    BaselineVersion = response.Version,
                    ErrorCode = (int)ErrorCodes.FailedToCreateBaselineFolders,
                    ErrorMessage = errorMessage,
                    FailedInUserSession = baselineConfiguration.IsActiveUserSession
                };
                return (false, prerequisiteFailure);
            }
        }

        return (true, null);
    }

    /// <summary>
    /// Both a false return from DownloadFileFromBlobUrl and an exception become a
    /// FailedDownloadingBlob failure. In the exception case, the exception text is appended to the
    /// message. A null BlobUri makes the ToString call throw, which lands in the same catch.
    /// </summary>
    private async Task<(bool Ok, PrerequisiteFailureModel Failure)> DownloadBlob(PayloadResult response, string targetFolder, BaselineConfiguration baselineConfiguration)
    {
        try
        {
            logger.LogDebug("Start downloading the blob from the uri {BlobUri}", response.BlobUri);
            if (!downloadFileHelper.DownloadFileFromBlobUrl(response.BlobUri.ToString(), targetFolder, false))
            {
                await UploadBaselineStatus(response, Status.FAILED_INSTALL, ErrorCodes.FailedDownloadingBlob, "Failed to download the blob", baselineConfiguration).ConfigureAwait(false);
                var prerequisiteFailure = new PrerequisiteFailureModel
                {
                    BaselineVersion = response.Version,
                    ErrorCode = (int)ErrorCodes.FailedDownloadingBlob,
                    ErrorMessage = "Failed to download the blob",
                    FailedInUserSession = baselineConfiguration.IsActiveUserSession
                };
                return (false, prerequisiteFailure);
            }
        }
        catch (Exception e)
        {
            string errorMessage = "Failed to download the blob - " + e.Message;
            logger.LogError(e, errorMessage);
            await UploadBaselineStatus(response, Status.FAILED_INSTALL, ErrorCodes.FailedDownloadingBlob, errorMessage, baselineConfiguration).ConfigureAwait(false);
            var prerequisiteFailure = new PrerequisiteFailureModel
            {
                BaselineVersion = response.Version,
                ErrorCode = (int)ErrorCodes.FailedDownloadingBlob,
                ErrorMessage = errorMessage,
                FailedInUserSession = baselineConfiguration.IsActiveUserSession
            };
            return (false, prerequisiteFailure);
        }

        return (true, null);
    }

    /// <summary>
    /// An extraction failure's FailedToExtract message carries the baseline id and the exception
    /// text.
    /// </summary>
    private async Task<(bool Ok, PrerequisiteFailureModel Failure)> ExtractZipFile(PayloadResult response, string targetFolder, BaselineConfiguration baselineConfiguration)
    {
        try
        {
            logger.LogDebug("Start extracting the zip file downloaded");
            baselineHelper.UnZipFile(targetFolder);
        }
        catch (Exception e)
        {
            string errorMessage = $"Failed to extract the zip file for baseline {response.BaselineUuid} - {e.Message}";
            logger.LogError(e, errorMessage);
            await UploadBaselineStatus(response, Status.FAILED_INSTALL, ErrorCodes.FailedToExtract, errorMessage, baselineConfiguration).ConfigureAwait(false);
            var prerequisiteFailure = new PrerequisiteFailureModel
            {
                BaselineVersion = response.Version,
                ErrorCode = (int)ErrorCodes.FailedToExtract,
                ErrorMessage = errorMessage,
                FailedInUserSession = baselineConfiguration.IsActiveUserSession
            };
            return (false, prerequisiteFailure);
        }

        return (true, null);
    }

    /// <summary>
    /// Offline variant that reports no status. On false, the caller aborts the whole offline set.
    /// </summary>
    private bool ExtractOfflineZipFile(string targetFolder)
    {
        try
        {
            logger.LogDebug("Start extracting the zip file downloaded");
            baselineHelper.UnZipFile(targetFolder);
        }
        catch (Exception e)
        {
            logger.LogError(e, "Failed to extract the blob file");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Produces at most one UEM entry per scope. Several machine (or user) UEM files are merged
    /// into the first one's file, and a single file is used as it is. Example: machine files A and
    /// B plus user file C give [merged A, C]. An empty result makes the caller keep the original
    /// list.
    /// </summary>
    private async Task<List<Metadata>> MergeAdmxXmlFilesAsync(List<Metadata> metadataCollection, string baselineId)
    {
        var mergedMetadata = new List<Metadata>();

        if (metadataCollection == null || metadataCollection.Count == 0)
        {
            return mergedMetadata;
        }

        var uemMetadataCollection = metadataCollection.Where(metadata => metadata.Type == GPOFileType.UEM);

        if (!uemMetadataCollection.Any())
        {
            logger.LogDebug("No UEM metadata found to merge");
            return mergedMetadata;
        }

        if (DoesMetadataContainMultipleXml(uemMetadataCollection, true))
        {
            logger.LogDebug("Multiple Admx for machine policies are available");
            var machineMetadata = await MergeMachineAndUserAdmxFilesAsync(uemMetadataCollection, true, baselineId).ConfigureAwait(false);
            if (machineMetadata != null)
            {
                mergedMetadata.Add(machineMetadata);
            }
        }
        else
        {
            logger.LogDebug("Single Admx for machine policies are available");
            // The collection holds only UEM entries, so this picks the single machine file, or
            // none.
            var machineMetadata = uemMetadataCollection.FirstOrDefault(metadata => metadata.HasMachinePolicies);
            if (machineMetadata != null)
            {
                mergedMetadata.Add(machineMetadata);
            }
        }

        if (DoesMetadataContainMultipleXml(uemMetadataCollection, false))
        {
            logger.LogDebug("Multiple Admx for user policies are available");
            var userMetadata = await MergeMachineAndUserAdmxFilesAsync(uemMetadataCollection, false, baselineId).ConfigureAwait(false);
            if (userMetadata != null)
            {
                mergedMetadata.Add(userMetadata);
            }
        }
        else
        {
            logger.LogDebug("Single Admx for user policies are available");
            var userMetadata = uemMetadataCollection.FirstOrDefault(metadata => !metadata.HasMachinePolicies);
            if (userMetadata != null)
            {
                logger.LogDebug("Adding to merged metadata collection");
                mergedMetadata.Add(userMetadata);
            }
        }

        return mergedMetadata;
    }

    /// <summary>
    /// Merges every UEM file of one scope. Each file's setting element carries a compressed payload
    /// in attribute p, which is decompressed, and its Settings inner XML is appended. The combined
    /// Settings block is recompressed and wrapped back into a userEnvironmentSettings document.
    /// That document is written under the first file's name, and the returned entry points at it.
    /// </summary>
    private async Task<Metadata> MergeMachineAndUserAdmxFilesAsync(IEnumerable<Metadata> metadataCollection, bool isMachinePolicy, string baselineId)
    {
        var machineMetaDataCollection = metadataCollection.Where(metadata => metadata.HasMachinePolicies == isMachinePolicy);
        if (!machineMetaDataCollection.Any())
        {
            logger.LogDebug("No metadata found for {PolicyType} policies", isMachinePolicy ? "machine" : "user");
            return null;
        }

        var finalMetadata = new Metadata { Type = GPOFileType.UEM, HasMachinePolicies = isMachinePolicy, Name = machineMetaDataCollection.First()?.Name };
        // Files are read from <id>_UEM, so the split into that folder must already have happened.
        var sourceFolder = Path.Combine(helper.AgentBinaryPath, BaselineFolder, baselineId + "_UEM");

        using var swResultantContent = new StringWriter();
        await swResultantContent.WriteAsync("<?xml version=\"1.0\" encoding=\"utf-8\"?>").ConfigureAwait(false);

        using var swMergedContent = new StringWriter();
        await swMergedContent.WriteAsync("<setting type=\"GPO\"><Settings>").ConfigureAwait(false);

        foreach (var metadata in machineMetaDataCollection)
        {
            var filePath = Path.Combine(sourceFolder, metadata.Name);
            var fileContent = fileSystemWrapper.ReadAllText(filePath);
            var compressedContent = GetCompressedContentFromXml(fileContent);
            var decompressedContent = compression.Decompress(compressedContent);

            // Only the children of each file's Settings element are kept. The outer wrapper is
            // written once around all of them.
            await swMergedContent.WriteAsync(GetInnerXmlOfElement(decompressedContent, "Settings")).ConfigureAwait(false);
        }

        await swMergedContent.WriteAsync("</Settings></setting>").ConfigureAwait(false);
        var mergedContent = swMergedContent.ToString();
        logger.LogTrace("Merged content is {MergedContent}", mergedContent);

        await swResultantContent.WriteAsync("<userEnvironmentSettings><setting type=\"Gpo\" p=\"").ConfigureAwait(false);

        var compressedMergedContent = compression.Compress(mergedContent);
        await swResultantContent.WriteAsync(compressedMergedContent);

        await swResultantContent.WriteAsync("\"/></userEnvironmentSettings>").ConfigureAwait(false);
        var resultantContent = swResultantContent.ToString();
        logger.LogTrace("Resultant content for metadata {Name} is {ResultantContent}", finalMetadata.Name, resultantContent);

        // The merged document is written under the first file's name. The other files of this
        // scope no longer appear in the returned metadata.
        fileSystemWrapper.WriteAllText(sourceFolder, finalMetadata.Name, resultantContent);

        return finalMetadata;
    }

    /// <summary>
    /// Looks for elementName as a direct child of the root element, since the XPath is relative to
    /// DocumentElement. Malformed XML or a missing node throws XmlException.
    /// </summary>
    private static XmlNode GetNodeByElementName(string fileContent, string elementName)
    {
        var xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(fileContent);
        var node = xmlDoc.DocumentElement.SelectSingleNode(elementName);
        if (node == null)
        {
            throw new XmlException($"Missing or invalid node: {elementName} in the XML content.");
        }

        return node;
    }

    /// <summary>
    /// More than one UEM entry in the given scope means a merge is needed.
    /// </summary>
    private static bool DoesMetadataContainMultipleXml(
        IEnumerable<Metadata> metadataCollection, bool isMachineLevel) =>
        metadataCollection.Where(metadata => metadata.HasMachinePolicies == isMachineLevel
            && metadata.Type == GPOFileType.UEM).Count() > 1;

    /// <summary>
    /// Returns the merged UEM entries followed by all non-UEM entries. When nothing was merged, the
    /// original list is returned unchanged.
    /// </summary>
    private static List<Metadata> ConsolidateMetadataCollection(
        List<Metadata> mergedMetadataCollection,
        List<Metadata> sourceMetadataCollection)
    {
        // Non-UEM entries (INF, CSV and others) are appended after the merged UEM ones, keeping
        // their original relative order.
        var nonUemMetadata = sourceMetadataCollection.Where(metadata => metadata.Type != GPOFileType.UEM);

        // If mergedMetadataCollection is empty or contains no added Uem metadata, then use the original metadata collection
        if (mergedMetadataCollection == null
            || mergedMetadataCollection.Count == 0)
        {
            return sourceMetadataCollection;
        }

        mergedMetadataCollection.AddRange(nonUemMetadata);
        return mergedMetadataCollection;
    }

    /// <summary>
    /// LGPO-seeded templates count as having machine policies without looking at metadata.
    /// Otherwise, any entry of any type flagged for machine policies counts.
    /// </summary>
    private static bool HasMachinePolicies(PayloadResult baseline)
    {
        if (baseline.BaselineTemplateType == BaselineTemplateType.LGPOSEEDED)
        {
            return true;
        }

        return baseline.MetadataCollection?.Exists(x => x.HasMachinePolicies) ?? false;
    }

    /// <summary>
    /// LGPO-seeded templates also count as having user policies. Otherwise, user policies come only
    /// from UEM entries not flagged for machine.
    /// </summary>
    private static bool HasUserPolicies(PayloadResult baseline)
    {
        if (baseline.BaselineTemplateType == BaselineTemplateType.LGPOSEEDED)
        {
            return true;
        }

        return baseline.MetadataCollection?.Exists(x => x.Type == GPOFileType.UEM && !x.HasMachinePolicies) ?? false;
    }

    /// <summary>
    /// The compressed settings live in the p attribute of the setting element directly under the
    /// root.
    /// </summary>
    private static string GetCompressedContentFromXml(string fileContent)
    {
        var node = GetNodeByElementName(fileContent, "setting");
        return node.Attributes["p"].Value;
    }

    private static string GetInnerXmlOfElement(string fileContent, string elementName)
    {
        return GetNodeByElementName(fileContent, elementName).InnerXml;
    }

    /// <summary>
    /// Any other code, including null, maps to the generic message.
    /// </summary>
    private static string GetErrorMessage(ErrorCodes? errorCode, string lgpoPath) => errorCode switch
    {
        ErrorCodes.LgpoNotSigned => $"{lgpoPath} is not signed by Microsoft and could pose a security risk. Please validate the executable and provide a signed version.",
        ErrorCodes.LgpoNotExist => $"Lgpo.exe does not exist in folder {lgpoPath}. Please copy LGPO.exe to this folder to apply the Baselines.",
        _ => "An unknown error occurred."
    };

    /// <summary>
    /// Returns a lazy query of statuses in the applied-or-failed set, plus any with prerequisite
    /// failures whatever their status. It is re-evaluated each time it is enumerated.
    /// </summary>
    private IEnumerable<BaselineStatusModel> GetInstalledAndFailedBaselineStatusModels(List<BaselineStatusModel> baselineStatusModels)
    {
        var validStatuses = baselineHelper.GetAppliedAndFailedStatuses();
        return baselineStatusModels.Where(x => validStatuses.Contains(x.Status) || x.HasPrerequisiteFailures);
    }

}
