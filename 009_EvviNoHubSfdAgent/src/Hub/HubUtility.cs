/*
 * Builds the application, patch and operation status objects that the agent reports to a remote
 * hub cache, and writes, updates or deletes them there. Each object is put together from three
 * places: a per-app deployment state record, opened through GetAppDeploymentRecord with fallbacks
 * between user and system SIDs; the deployment and content manifests from the object cache; and
 * the live OperationContext. SyncDirtyAppsAsync walks queued operations oldest first and hands
 * each one to SyncAppDataIfDirtyAsync, which sends an operation update and an app update for the
 * parent manifest and for each dependency. The HubAppsSyncNeeded and HubAppOperationsSyncNeeded
 * flags on the context mark pending work; the send methods set them before sending and clear them
 * only after a successful write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Threading.Tasks;

using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Common.Security;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Deployment;
using EvviNo.Hub.SfdAgent.Deployment.WindowsUpdates;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Interop.Windows;
using EvviNo.Hub.SfdAgent.Schemas;
using EvviNo.Hub.SfdAgent.Security;

using EvviNo.Hub.HubApi;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.HubApi.TargetedUpdates;

using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.Client;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;

using OperationFlags = EvviNo.Hub.SfdAgent.Deployment.OperationFlags;
using OperationType = EvviNo.Hub.SfdAgent.Deployment.OperationType;

namespace EvviNo.Hub.SfdAgent.Hub
{
    /// <summary>
    /// Holds only readonly references to its collaborators. All per-operation state lives in the
    /// OperationContext and the deployment state records passed through its methods.
    /// </summary>
    public class HubUtility
    {
        private readonly FeatureFlags featureFlags;
        private readonly SfdHubClient sfdHubClient;
        private readonly IStateStore stateStore;
        private readonly Sids sids;
        private readonly IDeploymentObjectCache deploymentObjectCache;
        private readonly Reboot reboot;
        private readonly StateUtils stateUtils;
        /// <summary>
        /// Optional. When the constructor gets no argument this stays null, and
        /// TryCachePatchInstalledDate then returns at once without caching anything.
        /// </summary>
        private readonly IWindowsUpdateQuery windowsUpdateQuery;

        public HubUtility(FeatureFlags featureFlags,
            SfdHubClient sfdHubClient,
            IStateStore stateStore,
            Sids sids,
            IDeploymentObjectCache deploymentObjectCache,
            Reboot reboot,
            StateUtils stateUtils,
            IWindowsUpdateQuery windowsUpdateQuery = null)
        {
            this.featureFlags = featureFlags;
            this.sfdHubClient = sfdHubClient;
            this.stateStore = stateStore;
            this.sids = sids;
            this.deploymentObjectCache = deploymentObjectCache;
            this.reboot = reboot;
            this.stateUtils = stateUtils;
            this.windowsUpdateQuery = windowsUpdateQuery;
        }

        /// <summary>
        /// Maps the agent's operation type to the manifest method id. Only Install, Uninstall and
        /// Detect map; any other value is logged, returns false and leaves methodId at its default.
        /// GetApp and GetPatch stop and report failure when this returns false.
        /// </summary>
        public static bool GetMethodIdFromOperationType(OperationType opType, out DeploymentManifestMethodID methodId)
        {
            methodId = default;

            if (opType == OperationType.Install)
            {
                methodId = DeploymentManifestMethodID.install;
            }
            else if (opType == OperationType.Uninstall)
            {
                methodId = DeploymentManifestMethodID.uninstall;
            }
            else if (opType == OperationType.Detect)
            {
                methodId = DeploymentManifestMethodID.detect;
            }
            else
            {
                Logger.TraceSource.Error(string.Format("Invalid operation type {0}", opType));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Does the same mapping as GetMethodIdFromOperationType, but for the hub API's own
        /// operation enum. GetAppFromRegistryAsync uses it because its action comes from a hub
        /// AppOperations row or from the stored LastOperation value, not from a live context.
        /// </summary>
        public static bool GetMethodIdFromHubApiAppsOperationType(EvviNo.Hub.HubApi.Apps.OperationType opType, out DeploymentManifestMethodID methodId)
        {
            methodId = default;

            switch (opType)
            {
                case EvviNo.Hub.HubApi.Apps.OperationType.Install:
                    methodId = DeploymentManifestMethodID.install;
                    break;
                case EvviNo.Hub.HubApi.Apps.OperationType.Uninstall:
                    methodId = DeploymentManifestMethodID.uninstall;
                    break;
                case EvviNo.Hub.HubApi.Apps.OperationType.Detect:
                    methodId = DeploymentManifestMethodID.detect;
                    break;
                default:
                    Logger.TraceSource.Error(string.Format("Invalid operation type {0}", opType));
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the ApplicationData for appId from the live context and its state record. The
        /// record is opened writable because stage, exec time and LastOperationStage may be written
        /// back. Any failure, including an exception, yields false. The finally block disposes the
        /// record on every path.
        /// </summary>
        public bool GetApp(OperationContext context, Guid appId, out ApplicationData appData)
        {
            appData = null;
            IStateRecord record = null;
            try
            {
                // GetUserSid chooses the SID and also tells whether appId is the context's own
                // manifest (parent) or one of its dependencies. That flag then decides which
                // status is read, whether stage is computed, and whether IDs get the product code
                // appended.
                var targetSid = stateUtils.GetUserSid(context, appId, out bool isParentState);
                if (!GetAppDeploymentRecord(appId, targetSid, isParentState, out record, readOnly: false))
                {
                    return false;
                }

                if (!deploymentObjectCache.GetDeploymentManifest(appId, out var deploymentManifest))
                {
                    Logger.TraceSource.Error(string.Format("Open DM Record({0}) record failed", appId));
                    return false;
                }

                // For a dependency, status is taken from its own sub-context when GetDependency
                // finds one; otherwise the parent context's status is used.
                IOperationContext activeState = context;

                if (!isParentState && context.GetDependency(appId, true, out var depContext))
                {
                    activeState = depContext;
                }

                // These flags come from the context's bits. UpdateAppDataProperties later
                // overwrites Required and HideNotifications from the record's InstallCount when
                // that value exists, so stored bits win over the context.
                appData = new ApplicationData()
                {
                    ProductCode = appId.AsString(false),
                    Name = deploymentManifest.Identity.Name,
                    LastResult = new DeploymentResult()
                    {
                        LastOperationFlags = new EvviNo.Hub.HubApi.Apps.OperationFlags()
                        {
                            AssumeManagement = context.OperationFlags.HasFlag(OperationFlags.IsPreviouslyInstalled),
                            Required = context.OperationFlags.HasFlag(OperationFlags.MarkAppRequired),
                            // Note that software installed via SyncML may specify HideNotifications when it is also required or targeted (Notifications on by default)
                            HideNotifications = context.OperationFlags.HasFlag(OperationFlags.HideNotifications) || context.OperationFlags.HasFlag(OperationFlags.HideDetectAppNotification)
                        },
                        LastStatus = new DeploymentStatus()
                    }
                };

                if (isParentState)
                {
                    // Runs before LastExecTime is read below, so an exec phase that has just
                    // finished, and has had its time written, is already reflected in
                    // DeploymentTime. For a dependency no stage is computed, and appData.Stage
                    // keeps its default.
                    UpdateDeploymentStageAndExecTime(context, record);

                    record.GetValue("LastExecTime", out string execTime);

                    appData.Stage = context.Stage;
                    if (!execTime.IsNullOrEmpty())
                    {
                        appData.DeploymentTime = execTime;
                    }
                    Logger.TraceSource.Information($"Set appData.Stage to {appData.Stage}");

                    // Here we want to update the LastStatusDescription and LastStatusString only when the Execution is Complete (either Success or Failure)
                    var execPlanState = context.OperationStatus.ToExecutionState();
                    // LastOperationStage is stored only once the plan is Aborted or Completed.
                    // GetAppFromRegistryAsync later reads it, so it sees the final stage and never
                    // an intermediate one such as Downloading.
                    if (execPlanState == ExecutionPlanState.Aborted ||
                        execPlanState == ExecutionPlanState.Completed)
                    {
                        // Update Last Stage
                        record.SetValue("LastOperationStage", context.Stage);
                    }
                }

                if (!GetMethodIdFromOperationType(context.OperationType, out var methodId))
                {
                    return false;
                }

                UpdateAppDataProperties(appId, targetSid, appData, record, isParentState, deploymentManifest, methodId);

                if (!record.GetValue("LastOperation", out OperationType operationType))
                {
                    Logger.TraceSource.Warning($" {appId} - ReadLong('LastOperation') failed.");
                }

                // An Ok result is not reported. Any other HRESULT is stored as its unsigned bit
                // pattern; for example, -2147024894 becomes 2147942402.
                if (record.GetValue("LastErrorHRESULT", out int lastErrorResult))
                {
                    if (lastErrorResult != (int)ErrorCodes.Ok)
                    {
                        appData.LastResult.LastError = (uint)lastErrorResult;
                    }
                }

                if (record.GetValue<string>("LastErrorDesc", out var lastErrDesc))
                {
                    appData.LastResult.LastErrorDescription = lastErrDesc;
                }

                appData.LastResult.LastStatus = UpdateDeploymentStatusFromStatus(activeState.OperationStatus, !isParentState);

                // A value of -1 marks an unset operation type. When both the stored and the
                // context type are set, the context type is assigned second and wins: a stored
                // Install with a context Uninstall reports Uninstall.
                if ((int)operationType != -1)
                {
                        appData.LastResult.LastAction = operationType.ToHubApiAction();
                }
                if ((int)context.OperationType != -1)
                {
                    appData.LastResult.LastAction = context.OperationType.ToHubApiAction();
                }

                string lastOperationId = null;
                string runningOperationId = null;

                // If operation completed, LastOperationId will reset when moving into the archive store next nagent run.
                if (context.ExecutionState != ExecutionPlanState.Completed &&
                    context.ExecutionState != ExecutionPlanState.Aborted)
                {
                    runningOperationId = context.OperationId.AsString(false);

                    // Attempting to set last operation value to the last running operation.
                    // This value will be updated during a SENDING_RESPONSE entry.
                    if (record.GetValue("LastOperationId", out Guid lastOpId))
                    {
                        lastOperationId = lastOpId.AsString(false);
                    }
                }
                else
                {
                    // If the operation is finished, this value upgrades to the running operation ID to ensure it always
                    // correlates to the last ran operation.
                    lastOperationId = context.OperationId.AsString(false);
                    appData.LastResult.LastOperationId = lastOperationId;
                }

                // Set Ids to dependency specific Ids (Append ProudctCode to the app/patch's corresponding Id)
                if (!string.IsNullOrEmpty(lastOperationId))
                {
                    // A dependency's ID is the operation ID followed by its product code, both in
                    // AsString(false) form. This is the same concatenation SyncAppDataIfDirtyAsync
                    // uses as the AppOperations key for dependency rows, so the app row points at
                    // the matching operation row.
                    if (!isParentState)
                    {
                        lastOperationId += appData.ProductCode;
                    }
                    appData.LastResult.LastOperationId = lastOperationId;
                }

                if (!string.IsNullOrEmpty(runningOperationId))
                {
                    if (!isParentState)
                    {
                        runningOperationId += appData.ProductCode;
                    }
                    appData.RunningOperationId = runningOperationId;
                }

                // For the dependent state, we set the LastParentProductCode to the parents product code (the Id)
                if (!isParentState)
                {
                    // A dependency records its parent's product code. A parent instead lists the
                    // IDs of its AutoInstall dependencies; indexes whose info cannot be read are
                    // skipped. This is the same logic as UpdateDependencies.
                    appData.LastResult.LastParentProductCode = context.ManifestId.AsString(false);
                }
                else if (deploymentManifest.GetDependencyCount() > 0)
                {
                    for (uint index = 0; index < deploymentManifest.GetDependencyCount(); index++)
                    {
                        var dependencyInfo = new DeploymentManifestDependency();
                        if (deploymentManifest.GetDependencyInfo(index, out dependencyInfo))
                        {
                            if (dependencyInfo.AutoInstall)
                            {
                                appData.Dependencies.Add(dependencyInfo.DeploymentManifestId);
                            }
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error(ex);
                return false;
            }
            finally
            {
                record?.Dispose();
            }
        }

        /// <summary>
        /// Builds the TargetedSystemUpdateData row for a patch from its manifest, its state record
        /// and the context. A patch must be the parent, never a dependency. It returns false when
        /// the manifest or record cannot be opened, or when no method id maps in the branch without
        /// restart options. Unlike GetApp, it has no catch block, so exceptions reach the caller.
        /// </summary>
        public bool GetPatch(OperationContext context, Guid dmId, out TargetedSystemUpdateData patchData)
        {
            Logger.TraceSource.Information($"Loading TargetedSystemUpdate for patch, deployment manifiest id: {dmId}");

            patchData = null;

            if (!deploymentObjectCache.GetDeploymentManifest(dmId, out var deploymentManifest))
            {
                Logger.TraceSource.Error($"Open deployment manifest for {dmId} failed");
                return false;
            }

            // For patches we set the Sid as the most significant user (the active or the system user) since the patch can only be
            // assigned for a user or system in DEM (not both)
            var targetSid = stateUtils.GetUserSid(context, dmId, out var isParentState);
            if (!isParentState)
            {
                Logger.TraceSource.Error($"Patch deployment manifest {dmId} cannot be a dependency.");
                return false;
            }

            if (!GetAppDeploymentRecord(dmId, targetSid, isParentState, out var record, readOnly: false))
            {
                Logger.TraceSource.Error($"Open patch deployment record for {dmId} failed");
                return false;
            }

            using (record)
            {
                UpdateDeploymentStageAndExecTime(context, record);

                //both LastExecTime and OsInstalledDate variables will be null if their values are not yet loaded from statemanager.
                //otherwise, they contain the stringify ISO8601 date/time value like this one "2019-06-21T14:02:27.2522286Z" or an
                // empty string "" if they failed to parse to a valid DateTime value.


                var MinDate = DateTime.MinValue;
                // When neither stored date exists, InstalledAt is DateTime.MinValue in round-trip
                // format, "0001-01-01T00:00:00.0000000". LastExecTime is preferred;
                // OsInstalledDate is the value TryCachePatchInstalledDate stores.
                string preInstallDate = MinDate.ToString("o");

                // Get the last time the patch is running state (not detect state)
                if (record.GetValue("LastExecTime", out string lastExecutionTime))
                {
                    preInstallDate = lastExecutionTime;
                }
                // If this is missing (it is unlikely), then we are taking it from the detection step
                else if (record.GetValue("OsInstalledDate", out string osInstalledDateString))
                {
                     preInstallDate = osInstalledDateString;
                }

                // Produce the proper value for ExecFailureCount on Hub v1
                int execFailureCount = (int)context.ExecFailureCount;
                // Only the pairing of a count of 0 with stage InstallFailed is changed. A count of
                // 3 with InstallFailed, or 0 with any other stage, is reported as is.
                if (execFailureCount == 0 && context.Stage == DeploymentStage.InstallFailed)
                {
                    // Fixes bug on Hub v1 - We are making sure that ExecFailureCount is correctly reported as '1' if Stage is reported as failure, but ExecFailureCount is '0'
                    execFailureCount = 1;
                    Logger.TraceSource.Information($"{dmId}: ExecFailureCount was 0 but stage indicates failure ({context.Stage}), setting FailureCount to 1");
                }

                // Braces are trimmed and letters uppercased, so an id such as "{ab-12}" is sent as
                // "AB-12". Uuid is also the row key in SendPatchUpdateAsync, and DeleteAppAsync
                // normalizes the patch key the same way before it deletes.
                patchData = new TargetedSystemUpdateData
                {
                    Uuid = deploymentManifest.Identity.Id?.ToUpperInvariant().Trim(new char[] { '{', '}' }),
                    ExternalUpdateUuid = deploymentManifest.Identity.ExternalID?.ToUpperInvariant().Trim(new char[] { '{', '}' }),
                    RevisionNumber = deploymentManifest.Identity.Version,
                    Status = context.Stage,
                    StatusDetail = TargetedSystemUpdateStatusDetail.UNKNOWN,
                    ArticleId = deploymentManifest.Identity.ArticleID,
                    FailureCount = execFailureCount,
                    DeploymentVersionUuid = deploymentManifest.Identity.DeploymentVersionUuid?.ToUpperInvariant().Trim(new char[] { '{', '}' }),
                    InstalledAt = preInstallDate,
                    DownloadedAt = context.DownloadedTime.ToString("o"),
                    Action = context.OperationType.ToHubApiAction()
                };

      
                // StatusDetail stays UNKNOWN unless the stage is DownloadFailed or PendingReboot,
                // where it follows SuspendState, or InstallFailed with an exit code the interop
                // constants class as non-retryable.
                if (context.Stage == DeploymentStage.DownloadFailed || context.Stage == DeploymentStage.PendingReboot)
                {
                    // Set the value of "StatusDetail" in the table from "context.SuspendState"

                    if (context.SuspendState == PendingState.Reboot)
                    {
                        patchData.StatusDetail = TargetedSystemUpdateStatusDetail.COMPLETE_PENDING_REBOOT;
                    }
                    else if (context.SuspendState == PendingState.Reboot)
                    {
                        patchData.StatusDetail = TargetedSystemUpdateStatusDetail.COMPLETE_REBOOT_REQUIRED;
                    }
                    else
                    {
                        patchData.StatusDetail = TargetedSystemUpdateStatusDetail.NONE;
                    }
                }
                else if (context.Stage == DeploymentStage.InstallFailed && InteropConstants.IsPatchNonRetryableExitCode(context.ProcessExitCode))
                {
                    // If patch failed with a non-retryable exit code, 
                    // set the value of "StatusDetail" in the table to FAILED_PATCH_NEW_VERSION_AVAILABLE;
                    patchData.StatusDetail = TargetedSystemUpdateStatusDetail.FAILED_PATCH_NEW_VERSION_AVAILABLE;
                }

                // Check if we want to use local policy
                if (context.UseUemDeferral)
                {
                    patchData.QueryExecDeferralParams = BuildQueryExecDeferralParams(context);
                }

                // Restart options from Reboot take precedence. Item1 becomes DelayAfter and Item2
                // becomes SystemPromptTimeout. Without them, the manifest method's reboot
                // properties decide, and if neither is set PolicyInfo stays unassigned.
                if (reboot.GetRestartOptions(dmId, out (string, uint) restartInfo))
                {
                    patchData.PolicyInfo = new PolicyData
                    {
                        RestartInfo = new RestartData
                        {
                            SystemPromptTimeout = restartInfo.Item2,
                            DelayAfter = restartInfo.Item1
                        }
                    };
                }
                else
                {
                    if (!GetMethodIdFromOperationType(context.OperationType, out var methodId))
                    {
                        Logger.TraceSource.Error($"GetMethodIdFromOperationType failed for {context.OperationType}");
                        return false;
                    }

                    if (deploymentManifest.GetMethod(methodId, out _, out IDictionary<string, object> methodProps))
                    {
                        // for patches, we only check if either PerformReboot or ForceReboot is true, then set the policy to be reboot required.
                        methodProps.TryGetValue("ForceReboot", out bool performForceReboot);
                        methodProps.TryGetValue("PerformReboot", out bool performReboot);

                        Logger.TraceSource.Information($"deploymentManifest.GetMethod({methodId}): forceReboot: {performForceReboot}, performReboot: {performReboot}");

                        if (performForceReboot || performReboot)
                        {
                            patchData.PolicyInfo = new PolicyData
                            {
                                RestartInfo = new RestartData
                                {
                                    SystemPromptTimeout = 0, // system defaults to 5 minutes
                                    DelayAfter = string.Empty
                                }
                            };
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Retrieves the OS-installed timestamp for a patch from <see cref="IWindowsUpdateQuery"/>
        /// and caches it in the deployment state record under the "OsInstalledDate" key.
        /// No-op if no <see cref="IWindowsUpdateQuery"/> is available or the key is already present.
        /// </summary>
        public void TryCachePatchInstalledDate(OperationContext context, Guid dmId)
        {
            if (windowsUpdateQuery == null)
            {
                return;
            }

            // The OS lookup is keyed by the manifest's ArticleID, so a missing manifest or an
            // empty ArticleID ends the call before any record is opened.
            if (!deploymentObjectCache.GetDeploymentManifest(dmId, out var deploymentManifest) ||
                string.IsNullOrEmpty(deploymentManifest.Identity.ArticleID))
            {
                return;
            }

            var targetSid = stateUtils.GetUserSid(context, dmId, out var isParentState);
            if (!GetAppDeploymentRecord(dmId, targetSid, isParentState, out var record, readOnly: false))
            {
                Logger.TraceSource.Warning($"{dmId}: Failed to open deployment record for patch date caching.");
                return;
            }

            using (record)
            {
                // Never overwrite an existing value - the date is immutable by definition.
                if (record.GetValue<string>("OsInstalledDate", out _))
                {
                    return;
                }

                // This is the value written when the OS query returns no date, so the key always
                // exists after this point and GetPatch can read it as its fallback InstalledAt.
                string osInstalledDate = DateTime.MinValue.ToString("o");

                // Ask the OS for the installed date directly via IWindowsUpdateQuery.
                if (windowsUpdateQuery?.GetUpdateInstalledDate(deploymentManifest.Identity.ArticleID) is DateTime date)
                {
                    osInstalledDate = date.ToString("o");
                    Logger.TraceSource.Information($"{dmId}: Patch installation date retrieved from OS and cached: {osInstalledDate}");
                }
                else
                {
                    Logger.TraceSource.Warning($"{dmId}: Patch installation date unavailable from OS, caching MinValue.");
                }

                record.SetValue("OsInstalledDate", osInstalledDate);
            }
        }

        /// <summary>
        /// Rebuilds an app's ApplicationData without a live context. It uses the state record,
        /// opened read-only, and the hub's own AppOperations row for the last operation. When that
        /// row is missing, it falls back to the v1 Apps row and to stored record values. It returns
        /// null on any failure or exception and disposes the record in finally.
        /// </summary>
        public async Task<ApplicationData> GetAppFromRegistryAsync(Guid appId, string userSid, AppDeploymentInfo deploymentInfo, IClient hubClient)
        {
            ApplicationData appData = null;
            IStateRecord appDeploymentRecord = null;

            try
            {
                // check if this is a parent (+detect) or dependency (-detect) app state
                bool isParentApp = string.IsNullOrWhiteSpace(deploymentInfo.LastParentId);
                if (!GetAppDeploymentRecord(appId, userSid, isParentApp, out appDeploymentRecord))
                {
                    return null;
                }

                if (!deploymentObjectCache.GetDeploymentManifest(appId, out var deploymentManifest))
                {
                    Logger.TraceSource.Error(string.Format("Open DM Record({0}) record failed", appId));
                    return null;
                }

                appData = new ApplicationData
                {
                    ProductCode = appId.AsString(false),
                    Name = deploymentManifest.Identity.Name,
                    LastResult = new DeploymentResult
                    {
                        LastOperationFlags = new EvviNo.Hub.HubApi.Apps.OperationFlags()
                    }
                };

                DeploymentStage lastOperationStage = default;
                bool hasLastOperationStage = isParentApp && appDeploymentRecord.GetValue("LastOperationStage", out lastOperationStage);
                if (hasLastOperationStage)
                {
                    appData.Stage = lastOperationStage;
                }

                // It first looks up the hub operation keyed by the record's LastOperationId, then
                // by detect.LastOperationId. The result is null when neither key is stored or the
                // hub has no row for the id found.
                DeploymentOperation operationResult = await GetDeploymentOperationAsync(hubClient, appDeploymentRecord, "LastOperationId").ConfigureAwait(false)
                    ?? await GetDeploymentOperationAsync(hubClient, appDeploymentRecord, "detect.LastOperationId").ConfigureAwait(false);

                EvviNo.Hub.HubApi.Apps.OperationType lastOperationType;

                if (operationResult != null)
                {
                    appData.LastResult.LastOperationFlags.AssumeManagement = operationResult.Flags.AssumeManagement;
                    appData.LastResult.LastOperationFlags.Required = operationResult.Flags.Required;
                    appData.LastResult.LastOperationFlags.HideNotifications = operationResult.Flags.HideNotifications;
                    appData.LastResult.LastStatus = operationResult.Status;

                    lastOperationType = operationResult.Action;
                }
                else
                {
                    // Migration: if v2 entries are missing, fall back to AppsV1 entries and existing registry state store values
                    // to prevent spiking ESM based metrics for orgs that have already activated v2 notificaitons.
                    ApplicationData oldAppData = await hubClient.GetDataAsync<ApplicationData>("Apps", appId.AsString(false)).ConfigureAwait(false);
                    if (oldAppData != null)
                    {
                        // The v1 stage is used only when the record had no LastOperationStage of
                        // its own, so a stored stage is never replaced by older hub data.
                        if (!hasLastOperationStage)
                        {
                            appData.Stage = oldAppData.Stage;
                        }

                        var flags = oldAppData.LastResult?.LastOperationFlags;
                        if (flags != null)
                        {
                            appData.LastResult.LastOperationFlags.Required = flags.Required;
                            appData.LastResult.LastOperationFlags.HideNotifications = flags.HideNotifications;
                            appData.LastResult.LastOperationFlags.AssumeManagement = flags.AssumeManagement;
                        }
                    }

                    SetDeploymentValue<OperationStatus>(appDeploymentRecord, "LastStatusCode", value =>
                    {
                        // Lossy operation - consider moving Status to registry calculation.
                        appData.LastResult.LastStatus = UpdateDeploymentStatusFromStatus(value, !isParentApp);
                    });

                    if (!appDeploymentRecord.GetValue<OperationType>("LastOperation", out var operationType))
                    {
                        Logger.TraceSource.Warning($" {appId} - ReadLong('LastOperation') failed.");
                    }

                    // If the stored type is -1 or unreadable, LastAction keeps its default, and
                    // lastOperationType takes that value. Should it map to none of Install,
                    // Uninstall or Detect, the method-id lookup below fails and the method returns
                    // null.
                    if ((int)operationType != -1)
                    {
                        appData.LastResult.LastAction = operationType.ToHubApiAction();
                    }
                    lastOperationType = appData.LastResult.LastAction;
                }

                if (!GetMethodIdFromHubApiAppsOperationType(lastOperationType, out var methodId))
                {
                    return null;
                }

                // This runs after the hub flags are applied, so InstallCount bits in the record,
                // when present, overwrite Required and HideNotifications. The hub's Action and
                // error fields are applied after it and override anything it set.
                UpdateAppDataProperties(appId, userSid, appData, appDeploymentRecord, isParentApp, deploymentManifest, methodId);

                if (operationResult != null)
                {
                    appData.LastResult.LastAction = operationResult.Action;
                    appData.LastResult.LastError = operationResult.LastError;
                    appData.LastResult.LastErrorDescription = operationResult.LastErrorDescription;

                    // An operation that the hub reports as neither Completed nor Aborted is
                    // treated as still running, and its ID is suffixed with the product code for a
                    // dependency.
                    if (operationResult.State != OperationStateType.Completed && operationResult.State != OperationStateType.Aborted)
                    {
                        var runningOperationId = operationResult.OperationId;
                        if (!isParentApp)
                        {
                            runningOperationId += appData.ProductCode;
                        }
                        appData.RunningOperationId = runningOperationId;
                    }

                    // Set Ids to dependency specific Ids (Append ProudctCode to the app/patch's corresponding Id)
                    if (!isParentApp)
                    {
                        appData.LastResult.LastParentProductCode = operationResult.ParentProductCode;
                        appData.LastResult.LastOperationId = operationResult.OperationId + appData.ProductCode;
                    }
                    else
                    {
                        appData.LastResult.LastOperationId = operationResult.OperationId;
                        UpdateDependencies(appData, deploymentManifest);
                    }
                }
                else
                {
                    // Migration: if v2 entries are missing, fall back to existing registry state store values
                    // to prevent spiking ESM based metrics for orgs that have already activated v2 notificaitons.
                    SetDeploymentValue<int>(appDeploymentRecord, "LastErrorHRESULT", lastErrorResult =>
                    {
                        if (lastErrorResult != (int)ErrorCodes.Ok)
                        {
                            appData.LastResult.LastError = (uint)lastErrorResult;
                        }
                    });

                    SetDeploymentValue<string>(appDeploymentRecord, "LastErrorDesc", value =>
                    {
                        appData.LastResult.LastErrorDescription = value;
                    });

                    SetDeploymentValue<Guid>(appDeploymentRecord, "LastOperationId", value =>
                    {
                        appData.LastResult.LastOperationId = value.AsString(false);
                    });

                    // On this fallback path the running ID comes only from a stored
                    // RunningOperationId, with no check of execution state.
                    SetDeploymentValue<Guid>(appDeploymentRecord, "RunningOperationId", value =>
                    {
                        appData.RunningOperationId = value.AsString(false);
                    });

                    if (!isParentApp)
                    {
                        appData.LastResult.LastParentProductCode = deploymentInfo.LastParentId;
                    }
                    else
                    {
                        UpdateDependencies(appData, deploymentManifest);
                    }
                }

                // Sequence id header is used to prevent stale data from being written when the agent is running multiple
                // concurrent deployments and may update the cache with data written in an older run.
                appData.SequenceId = GenerateNewSequenceId();

                return appData;
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error(ex);
                return null;
            }
            finally
            {
                appDeploymentRecord?.Dispose();
            }
        }

        /// <summary>
        /// Sends pending hub updates for every queued operation and always returns true, so a sync
        /// failure never stops the caller. Sync flags are cleared and saved only for contexts where
        /// SyncAppDataIfDirtyAsync returns true. Contexts whose plan is Completed or Aborted are
        /// also marked for deletion. Every context is disposed, whether or not it synced.
        /// </summary>
        public async Task<bool> SyncDirtyAppsAsync(IOperationQueue operationQueue)
        {
            if (!featureFlags.IsHubV1NotificationsEnabled)
            {
                Logger.TraceSource.Information("HubWS1NotificationFeatureFlag NOT enabled");
                // Never return false from this method to not bail out when syncing for receptacle
                return true;
            }

            // Opening a dummy registry key to force SPM to use the registry hive
            if (!stateStore.OpenStore("Queue", readOnly: true, out var queueStateStore))
            {
                Logger.TraceSource.Warning($"Open Operation store failed!");
                // Never return false from this method to not bail out when syncing for receptacle
                return true;
            }
            // The store handle is not used; it is released at once.
            queueStateStore.Dispose();

            // Pickup oldest operations first
            var operationContexts = operationQueue.GetOperationContexts(false).ToList();
            // List.Sort is not stable, so operations with equal CreationTime may be processed in
            // any order relative to each other.
            if (operationContexts.Count > 1)
            {
                operationContexts.Sort((x, y) => x.CreationTime.CompareTo(y.CreationTime));
            }

            foreach (var context in operationContexts)
            {
                Logger.TraceSource.Information($"{context.ManifestId} - Syncing operationId = {context.OperationId}");

                if (await SyncAppDataIfDirtyAsync(context).SuppressContextFlow())
                {
                    Logger.TraceSource.Information($"{context.ManifestId}  - Sync succeeded for operationId = {context.OperationId}, ExecutionState: {context.ExecutionState}");
                    // Both flags are cleared even if only one kind of update was pending. A true
                    // result means every pending send for this context succeeded or the operation
                    // no longer needs syncing.
                    context.OperationFlags &= ~OperationFlags.HubAppsSyncNeeded;
                    context.OperationFlags &= ~OperationFlags.HubAppOperationsSyncNeeded;
                    context.Save();

                    if (context.ExecutionState == ExecutionPlanState.Aborted ||
                        context.ExecutionState == ExecutionPlanState.Completed)
                    {
                        // This is marked before Dispose below, so a finished operation leaves the
                        // queue while an unfinished one stays for a later pass.
                        context.DeleteOnClose();
                    }
                }

                context.Dispose();
            }

            return true;
        }

        /// <summary>
        /// Starts the hub client and deletes the app's hub rows. If the client does not reach
        /// Connected, it only logs and returns, so nothing is deleted and nothing records that a
        /// retry is needed.
        /// </summary>
        public async Task DeleteAppAsync(string appId, string targetSid)
        {
            IClient hubClient = await sfdHubClient.StartAsync().SuppressContextFlow();

            if (hubClient.ConnectionState != HostConnectionState.Connected)
            {
                Logger.TraceSource.Error($"DeleteAppAsync({appId}) - HubClient Start failed. ConnectionState = {hubClient.ConnectionState}");
                return;
            }

            await DeleteAppAsync(hubClient, appId, targetSid).SuppressContextFlow();
        }

        /// <summary>
        /// Each call returns a new id. SyncAppDataIfDirtyAsync creates one per pass and stamps it
        /// on every operation and app row it sends for the parent and its dependencies.
        /// GetAppFromRegistryAsync stamps its own fresh one.
        /// </summary>
        public string GenerateNewSequenceId()
        {
            return ObjectId.GenerateNewId().ToString();
        }

        /// <summary>
        /// Writes the app's status to both Apps, keyed by product code, and AppsV2, keyed by
        /// product code and SID. Patches are routed to SendPatchUpdateAsync instead, which ignores
        /// sequenceId. The flag changes here are not saved; SyncDirtyAppsAsync saves the context
        /// after a successful pass.
        /// </summary>
        public async Task<bool> SendAppsUpdateAsync(Guid dmId, OperationContext context, string sequenceId)
        {
            if (!featureFlags.IsHubV1NotificationsEnabled)
            {
                Logger.TraceSource.Information("HubWS1NotificationFeatureFlag NOT enabled");
                return true;
            }

            if (deploymentObjectCache.IsPatch(dmId))
            {
                return await SendPatchUpdateAsync(context, dmId).ConfigureAwait(false);
            }

            if (!GetApp(context, dmId, out var appData))
            {
                Logger.TraceSource.Error($"{dmId} - Failed to retrieve app data.");
                return false;
            }

            // Check whether the computed app status has actually changed
            bool statusUnchanged = context.OperationFlags.HasFlag(OperationFlags.IsPreviouslyInstalled) == appData.IsInstalled;
            bool hideUnchanged = context.OperationFlags.HasFlag(OperationFlags.HideDetectAppNotification)
                && (context.OperationFlags.HasFlag(OperationFlags.MarkAppRequired) || statusUnchanged);
            bool lastSentKnown = false;

            // Quick abort when the status already reported is unchanged
            if (hideUnchanged)
            {
                // The quick skip needs a value recorded by an earlier successful send. If none is
                // stored, lastSentKnown stays false and the hub cache check below decides.
                lastSentKnown = TryGetLastSentAppIsInstalled(context, dmId, out bool lastSentIsInstalled);
                if (lastSentKnown && lastSentIsInstalled == appData.IsInstalled)
                {
                    Logger.TraceSource.Information($"HideDetectAppNotification Is enabled and no status change - Not sending Db Update");
                    return true;
                }
            }

            var hubClient = await sfdHubClient.StartAsync().SuppressContextFlow();
            bool connected = hubClient?.ConnectionState == HostConnectionState.Connected;

            // Check if:
            // 1) Hub is connected and is reachable
            // 2) HideDetectAppNotification is enabled
            // 3) The current status hasn't changed
            // 4) No status has been successfully delivered for this product in a prior cycle
            // 5) Hub cache already has the data it needs and nothing needs to be sent
            if (connected && hideUnchanged && statusUnchanged && !lastSentKnown &&
                await HubCacheHasAppIsInstalledAsync(hubClient, appData).ConfigureAwait(false))
            {
                Logger.TraceSource.Information($"{dmId} - Hub already has IsInstalled: {appData.IsInstalled}, recording it without sending");
                RecordLastSentAppIsInstalled(context, dmId, appData.IsInstalled);
                context.OperationFlags &= ~OperationFlags.HubAppsSyncNeeded;
                return true;
            }

            // The flag is set before the connection check, so a disconnected or failed send leaves
            // it set and SyncDirtyAppsAsync retries on a later pass.
            context.OperationFlags |= OperationFlags.HubAppsSyncNeeded;

            appData.SequenceId = sequenceId;

            // If the Hub isn't ready, bail out in case the caller wants to retry later
            if (!connected)
            {
                Logger.TraceSource.Warning($"{dmId} - Start failed. ConnectionState = {hubClient?.ConnectionState}");
                return false;
            }

            Logger.TraceSource.Information($"{dmId} - Sending app to hub cache. operation: {context.OperationId}, name: {appData.Name}, sequenceId: {sequenceId}");

            var dataHash = await hubClient.SetDataAsync("Apps", appData.ProductCode, appData).SuppressContextFlow();
            var dataHashV2 = await hubClient.SetDataAsync("AppsV2", GetAppsV2Key(appData), appData).SuppressContextFlow();

            // Both writes must return a hash. If either fails, the flag stays set, even when the
            // other row was written.
            if (string.IsNullOrEmpty(dataHash) || string.IsNullOrEmpty(dataHashV2))
            {
                Logger.TraceSource.Warning($"{dmId} - Problem setting app data");
                return false;
            }

            // The old operation rows are dropped only for the parent manifest, and only when a
            // previous ID exists and differs from the current one. The filter is the previous ID
            // plus "*"; dependency rows use keys that begin with that same ID, followed by the
            // product code.
            if (dmId == context.ManifestId && context.PreviousLastOperationId != Guid.Empty &&
                context.PreviousLastOperationId != context.OperationId)
            {
                // Last operation has changed
                Logger.TraceSource.Information($"{dmId} - Deleting last operationId {context.PreviousLastOperationId} as we now have new operationId {context.OperationId}");

                // Delete the previous operation from the table
                string deleteFilter = context.PreviousLastOperationId.AsString(false);
                deleteFilter += "*";

                if (!await hubClient.DeleteDataAsync("AppOperations", deleteFilter).SuppressContextFlow())
                {
                    Logger.TraceSource.Warning($"{dmId} - Failed to drop: {deleteFilter}");
                }
            }

            Logger.TraceSource.Information($"{dmId} - Succeeded");
            RecordLastSentAppIsInstalled(context, dmId, appData.IsInstalled);
            context.OperationFlags &= ~OperationFlags.HubAppsSyncNeeded;

            return true;
        }

        /// <summary>
        /// Writes the external status under its product code and then publishes an audit event,
        /// whatever the write returned. The result reflects only the cache write; a failed publish
        /// is just logged. If the client is not connected, neither step runs.
        /// </summary>
        public async Task<bool> SendExAppStatusAsync(ExAppStatus exStatus)
        {
            IClient hubClient = await sfdHubClient.StartAsync().SuppressContextFlow();
            if (hubClient.ConnectionState != HostConnectionState.Connected)
            {
                Logger.TraceSource.Warning($"{exStatus.ProductCode} - Start failed. ConnectionState = {hubClient.ConnectionState}");
                return false;
            }

            Logger.TraceSource.Information($"{exStatus.ProductCode} - Sending ExAppStatus to hub cache, description: {exStatus.Description} ({exStatus.ExecutionState})");

            var dataHash = await hubClient.SetDataAsync("ExAppStatus", exStatus.ProductCode, exStatus).SuppressContextFlow();

            if (string.IsNullOrEmpty(dataHash))
            {
                Logger.TraceSource.Warning($"{exStatus.ProductCode} - Problem setting status data");
            }
            else
            {
                Logger.TraceSource.Information($"{exStatus.ProductCode} - Succeeded to send ExAppStatus to hub cache");
            }

            var auditEntry = new HubAudit
            {
                EventSource = EventSource.EvtSfd,
                CorrelationId = exStatus.ProductCode,
                EventTime = DateTimeOffset.UtcNow.ToString("yyyyMMddTHHmmssZ", System.Globalization.CultureInfo.InvariantCulture),
                AppStatus = exStatus
            };

            if (!await hubClient.PublishEventAsync("LORDADEX.Hub.Audit", auditEntry).ConfigureAwait(false))
            {
                Logger.TraceSource.Warning($"{exStatus.ProductCode} - Failed to publish ExAppStatus to Hub audit log");
            }
            else
            {
                Logger.TraceSource.Information($"{exStatus.ProductCode} - Successfuly published ExAppStatus to Hub audit log");
            }

            return !string.IsNullOrEmpty(dataHash);
        }

        /// <summary>
        /// Both overloads delegate to the ToDeploymentStatus extension; this one discards the
        /// status string used in log messages.
        /// </summary>
        public DeploymentStatus UpdateDeploymentStatusFromStatus(OperationStatus status, bool isDependency)
        {
            return UpdateDeploymentStatusFromStatus(status, isDependency, out _);
        }

        public DeploymentStatus UpdateDeploymentStatusFromStatus(OperationStatus status, bool isDependency, out string statusString)
        {
            return status.ToDeploymentStatus(isDependency, out statusString);
        }

        /// <summary>
        /// Writes one AppOperations row, keyed by operationExternalId, for the parent or a
        /// dependency. Patches and hidden detect notifications return true without sending and
        /// without touching the sync flag. Any exception is logged and turned into false, which
        /// leaves HubAppOperationsSyncNeeded set when it was set before the throw.
        /// </summary>
        public async Task<bool> SendOperationUpdateAsync(Guid dmId, OperationContext context, OperationStatus currentStatus, string operationExternalId, string sequenceId)
        {
            try
            {
                if (!featureFlags.IsHubV1NotificationsEnabled)
                {
                    Logger.TraceSource.Information("HubWS1NotificationFeatureFlag NOT enabled");
                    return true;
                }

                if (deploymentObjectCache.IsPatch(dmId))
                {
                    Logger.TraceSource.Verbose("Not sending operational updates for a patch");
                    return true;
                }

                // Do not send operation updates for a soft required app with Detect-only and Install operations, if hide notifications is enabled and required is disabled
                if (context.OperationFlags.HasFlag(OperationFlags.HideDetectAppNotification))
                {
                    if (context.OperationFlags.HasFlag(OperationFlags.MarkAppRequired))
                    {
                        Logger.TraceSource.Information($"HideDetectAppNotification Is enabled for required app - Not sending Db Update");
                        return true;
                    }
                    // Unlike SendAppsUpdateAsync, this compares only against the record's
                    // IsInstalled through IsAppInstalled, with no check of what was last sent.
                    if (context.OperationFlags.HasFlag(OperationFlags.IsPreviouslyInstalled) == IsAppInstalled(context, dmId))
                    {
                        Logger.TraceSource.Information($"HideDetectAppNotification Is enabled and no status change - Not sending Db Update");
                        return true;
                    }
                }

                context.OperationFlags |= OperationFlags.HubAppOperationsSyncNeeded;

                if (!OperationContextToDeploymentOperation(dmId, context, currentStatus, out var operation, out var operationString))
                {
                    Logger.TraceSource.Error($"{dmId} - OperationContextToDeploymentOperation failed!");
                    return false;
                }

                operation.SequenceId = sequenceId;

                IClient hubClient = await sfdHubClient.StartAsync().SuppressContextFlow();
                if (hubClient.ConnectionState != HostConnectionState.Connected)
                {
                    Logger.TraceSource.Warning($" {dmId} - Start failed. ConnectionState = {hubClient.ConnectionState}");
                    return false;
                }

                Logger.TraceSource.Information($" {dmId} - Sending operation to hub cache. operationExternalId: {operationExternalId}, status: {operationString}, sequenceId:{sequenceId}");

                if (string.IsNullOrEmpty(await hubClient.SetDataAsync("AppOperations", operationExternalId, operation).SuppressContextFlow()))
                {
                    Logger.TraceSource.Warning($" {dmId} - Problem setting app operation data");
                    return false;
                }

                Logger.TraceSource.Information($"{dmId} - Succeeded");
                context.OperationFlags &= ~OperationFlags.HubAppOperationsSyncNeeded;
                return true;
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Returns the hub's deferral status row for operationId. It returns null when the client
        /// is not started or connected, when the read throws, or when the hub has no such row.
        /// </summary>
        public async Task<DeploymentQueryExecDeferralStatus> GetQueryExecDeferralStatusAsync(string operationId)
        {
            try
            {
                Logger.TraceSource.Information($"GetQueryExecDeferralStatus({operationId})");
                IClient hubClient = await sfdHubClient.StartAsync().ConfigureAwait(false);
                if (!hubClient.Started || hubClient.ConnectionState != HostConnectionState.Connected)
                {
                    Logger.TraceSource.Error("Client failed to start or connect");
                    return null;
                }
                return await hubClient.GetDataAsync<DeploymentQueryExecDeferralStatus>("AppExecDeferralQueryStatus", operationId).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error("Failed to get QueryExecDeferralStatus");
                Logger.TraceSource.Error(ex);
            }
            return null;
        }

        /// <summary>
        /// Sets IsInstalled on the existing Apps row (appId) and AppsV2 row (appId, "_", SID
        /// string), writing each only when the value differs. Both rows must already exist.
        /// Processing stops at the first failure, so the Apps row may be updated while the AppsV2
        /// row is not.
        /// </summary>
        public async Task<bool> UpdateAppInHubCacheAsync(string appId, bool isInstalled, SecurityIdentifier targetSid)
        {
            try
            {
                IClient hubClient = await sfdHubClient.StartAsync().SuppressContextFlow();
                if (!hubClient.Started || hubClient.ConnectionState != HostConnectionState.Connected)
                {
                    Logger.TraceSource.Error("Client failed to start or connect");
                    return false;
                }

                // Update   ProductCode record
                ApplicationData appData = await hubClient.GetDataAsync<ApplicationData>("Apps", appId).ConfigureAwait(false);
                if (appData == null)
                {
                    Logger.TraceSource.Information("Faild to get cache data for '" + appId + "''");
                    return false;
                }
                if (!await UpdateCacheDataAsync(hubClient, "Apps", appId, isInstalled, appData).ConfigureAwait(false))
                {
                    return false;
                }

                // Update   ProductCode_SID record
                string primaryKeyForAppsV2 = appId + "_" + targetSid.Value;
                ApplicationData appDataV2 = await hubClient.GetDataAsync<ApplicationData>("AppsV2", primaryKeyForAppsV2).ConfigureAwait(false);
                if (appDataV2 == null)
                {
                    Logger.TraceSource.Information("Failed to get cache data for " + primaryKeyForAppsV2);
                    return false;
                }

                return await UpdateCacheDataAsync(hubClient, "AppsV2", primaryKeyForAppsV2, isInstalled, appDataV2).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Removes an app's or patch's rows from the hub cache. Failures are only logged, and each
        /// delete is attempted independently, so a failed AppsV2 delete still lets the Apps delete
        /// run.
        /// </summary>
        internal async Task DeleteAppAsync(IClient hubClient, string appId, string targetSid)
        {
            if (deploymentObjectCache.IsPatch(appId.FromString()))
            {
                // This is the same uppercase, brace-trimmed form GetPatch uses for Uuid, so the
                // key matches the row SendPatchUpdateAsync wrote.
                appId = appId.ToUpperInvariant().Trim(new char[] { '{', '}' });
                Logger.TraceSource.Information(appId + " - Patch detected, deleting from TargetedSystemUpdates table");
                if (!await hubClient.DeleteDataAsync("TargetedSystemUpdates", appId).SuppressContextFlow())
                {
                    Logger.TraceSource.Error(appId + " - Failed to delete patch record in TargetedSystemUpdates Hub Cache");
                }
            }
            else
            {
                // targetSid is used as given. It must be the same SID string GetAppsV2Key used
                // when the row was written, or a different row key is targeted.
                string primaryKeyForAppsV2 = appId + "_" + targetSid;

                // Reset SID store value by removing hub record
                if (!await hubClient.DeleteDataAsync("AppsV2", primaryKeyForAppsV2).SuppressContextFlow())
                {
                    Logger.TraceSource.Error(primaryKeyForAppsV2 + " - Failed to delete record in Hub Cache for archive state store record.");
                }

                // Fallback to System Sid - reset SID store and V1 record
                if (!await hubClient.DeleteDataAsync("Apps", appId).SuppressContextFlow())
                {
                    Logger.TraceSource.Error(appId + " - Failed to delete record in Hub Cache for archive state store record.");
                }
            }
        }

        /// <summary>
        /// Converts a context into the DeploymentOperation row for either the parent manifest or
        /// dependency dmId. Every path returns true. When a dependency has no sub-context and
        /// currentStatus is not None, the row carries only the common fields, flags and
        /// ProductCode; OperationId and Status keep the values set at construction.
        /// </summary>
        internal bool OperationContextToDeploymentOperation(Guid dmId, OperationContext context, OperationStatus currentStatus, out DeploymentOperation operation, out string operationString)
        {
            operation = new DeploymentOperation()
            {
                Flags = new EvviNo.Hub.HubApi.Apps.OperationFlags(),
                Status = new DeploymentStatus()
            };

            operationString = "UNKNOWN";

            /*
                Value of "UserId" in the table is set as follows.
                - For System Root Record: SID of the user who added the app/patch.
                - Dependent Root Record and all Install and Uninstall Operations Records: SID of the user running the operation.
                - Hub can distinguish between System Sid and User Sid records but cannot distinguish between various User Sids.
            */
            if (!string.IsNullOrEmpty(context.UserSid))
            {
                operation.UserId = context.UserSid;
            }

            operation.State = context.ExecutionState.ToHubApiExecutionState();
            operation.StartTime = context.CreationTime.ToString("O");

            var targetSid = stateUtils.GetUserSid(context, dmId, out var isParentState);

            // The order matters: SetFlagsForUninstallOperation runs after SetFlags so that, for
            // uninstalls, InstallCount bits from the record replace the context-derived flag
            // values.
            SetFlags(context, operation);

            SetQueryExecDeferralParams(context, operation);

            SetFlagsForUninstallOperation(context, targetSid, dmId, isParentState, operation);

            if (isParentState)
            {
                // A None status passed by the caller means "use the context's own status"; any
                // other value overrides it.
                currentStatus = currentStatus != OperationStatus.None ? currentStatus : context.OperationStatus;
                operation.OperationId = context.OperationId.AsString(false);
                operation.ProductCode = context.ManifestId.AsString(false);
                operation.Action = context.OperationType.ToHubApiAction();
                operation.Status = UpdateDeploymentStatusFromStatus(currentStatus, false, out operationString);
                operation.LastError = (uint)context.LastError;
                if (!string.IsNullOrEmpty(context.LastErrorDesc))
                {
                    operation.LastErrorDescription = context.LastErrorDesc;
                }
                operation.DownloadFailures = context.DownloadFailureCount;
                operation.ExecutionFailures = context.ExecFailureCount;
                // Parent state operations have a null {ParentOperationId} and {ParentProductCode}
                return true;
            }
            else
            {
                Logger.TraceSource.Information($"Finding dependency: {context.RelatedManifestId}, depedency count: {context.DependenciesReadOnly.Count()}");

                operation.ProductCode = dmId.AsString(false);

                if (context.GetDependency(dmId, true, out var dependencyContext))
                {
                    // Here OperationId is just the dependency's own ID. SyncAppDataIfDirtyAsync
                    // passes the composite key, operation ID followed by manifest ID, separately
                    // as the row key.
                    operation.OperationId = dmId.AsString(false);
                    operation.ParentOperationId = context.OperationId.AsString(false);
                    operation.ParentProductCode = dependencyContext.ParentManifestId.AsString(false);
                    operation.Action = dependencyContext.OperationType.ToHubApiAction();

                    if (dependencyContext.OperationStatus != currentStatus)
                    {
                        Logger.TraceSource.Information($"{dmId} - Status Difference. CurrentStatus: {currentStatus}, DepStatus: {dependencyContext.OperationStatus}");
                    }

                    operation.Status = UpdateDeploymentStatusFromStatus(dependencyContext.OperationStatus, true, out operationString);
                    operation.LastError = (uint)dependencyContext.LastError;
                    if (!string.IsNullOrEmpty(dependencyContext.LastErrorDesc))
                    {
                        operation.LastErrorDescription = dependencyContext.LastErrorDesc;
                    }
                    return true;
                }

                // Skip dependencies that failed earlier in the sequence and where a subsequent app/patch result is preferred by the reporting system
                if (currentStatus == OperationStatus.None)
                {
                    // This placeholder row links the dependency to the parent operation and
                    // product with status None, using the parent's operation type as its action.
                    var id = dmId.AsString(false);
                    operation.OperationId = id;
                    operation.ProductCode = id;
                    operation.Action = context.OperationType.ToHubApiAction();
                    operation.ParentOperationId = context.OperationId.AsString(false);
                    operation.ParentProductCode = context.ManifestId.AsString(false);
                    operation.Status = UpdateDeploymentStatusFromStatus(OperationStatus.None, true, out operationString);
                    return true;
                }

                Logger.TraceSource.Information($"Dependency not found: {dmId}");
            }

            return true;
        }

        /// <summary>
        /// The two stateUtils calls only probe which SID holds the record. If both fail, the SID
        /// becomes system for a parent, or the targeted user (else system) for a dependency.
        /// Whatever the probe opened is then disposed, and the record is reopened through the state
        /// store with the requested readOnly. The caller owns the returned record and must dispose
        /// it.
        /// </summary>
        internal bool GetAppDeploymentRecord(Guid appId, string userSid, bool isParentApp, out IStateRecord appDeploymentRecord, bool readOnly = true)
        {
            // Attempt to open a targeted state. If not found, open system state.
            if (!stateUtils.GetDeploymentRecord(userSid, appId, out appDeploymentRecord) &&
                !stateUtils.GetDependencyAppRecord(appId, userSid, isParentApp, out appDeploymentRecord))
            {
                if (isParentApp)
                {
                    userSid = Sids.GetSystemSid();
                }
                else if (!sids.GetTargetedUserSid(out userSid))
                {
                    Logger.TraceSource.Warning($"GetTargetedUserSid failed. Using System.");
                    userSid = Sids.System.ToString();
                }
            }
            appDeploymentRecord?.Dispose();

            if (!stateStore.OpenRecord(userSid, appId.AsString(false), readOnly, out appDeploymentRecord))
            {
                // Attempt to fallback to system if targeted state is not found for dependent apps
                if (isParentApp || Sids.IsSystemSid(userSid) || !stateStore.OpenRecord(Sids.GetSystemSid(), appId.AsString(false), readOnly, out appDeploymentRecord))
                {
                    Logger.TraceSource.Error($"{appId} - Open App Record failed for both system sid and {userSid}. isParentApp: {isParentApp}");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Reads IsInstalled from the app's record, opened read-only. When that value is absent, a
        /// nonzero reference count in InstallCount counts as installed. It returns false when no
        /// record can be opened.
        /// </summary>
        internal bool IsAppInstalled(OperationContext context, Guid appId)
        {
            var userSid = stateUtils.GetUserSid(context, appId, out bool isParentState);

            if (!GetAppDeploymentRecord(appId, userSid, isParentState, out var record))
            {
                return false;
            }

            using (record)
            {
                if (!record.GetValue<bool>("IsInstalled", out var isInstalled))
                {
                    Logger.TraceSource.Warning($" {appId} - Read IsInstalled failed, inferring from ReferenceCount");
                    record.GetValue<uint>("InstallCount", out var referenceCount);
                    isInstalled = InstallCountFlags.GetReferenceCount(referenceCount) != 0;
                }
                return isInstalled;
            }
        }

        /// <summary>
        /// Copies the context's bits into the operation's flags. HideNotifications is true when
        /// either hide bit is set.
        /// </summary>
        internal void SetFlags(OperationContext context, DeploymentOperation operation)
        {
            operation.Flags.AssumeManagement = context.OperationFlags.HasFlag(OperationFlags.IsPreviouslyInstalled);
            operation.Flags.Required = context.OperationFlags.HasFlag(OperationFlags.MarkAppRequired);
            operation.Flags.IgnoreReboots = context.OperationFlags.HasFlag(OperationFlags.IgnoreReboots);
            // Note that software installed via SyncML may specify HideNotifications when it is also required or targeted (Notifications on by default)
            operation.Flags.HideNotifications = context.OperationFlags.HasFlag(OperationFlags.HideNotifications) ||
                context.OperationFlags.HasFlag(OperationFlags.HideDetectAppNotification) ||
                context.OperationFlags.HasFlag(OperationFlags.HideNotifications);
        }

        /// <summary>
        /// For uninstall operations only, replaces AssumeManagement, Required and HideNotifications
        /// with bits decoded from the stored InstallCount. The record is opened directly through
        /// stateUtils, with no fallback to another SID. When InstallCount is absent, the
        /// context-derived values from SetFlags remain.
        /// </summary>
        internal void SetFlagsForUninstallOperation(OperationContext context, string userSid, Guid dmId, bool isParentState, DeploymentOperation operation)
        {
            if (context.OperationType == OperationType.Uninstall)
            {
                if (!stateUtils.GetDeploymentRecord(userSid, dmId, out var record) &&
                    !stateUtils.GetDependencyAppRecord(dmId, userSid, isParentState, out record))
                {
                    Logger.TraceSource.Warning($" {dmId} - Open App Record failed.");
                }
                if (record != null && record.Exists())
                {
                    using (record)
                    {
                        if (record.GetValue("InstallCount", out uint referenceCount))
                        {
                            operation.Flags.AssumeManagement = InstallCountFlags.IsAssumeManaged(referenceCount);
                            operation.Flags.Required = InstallCountFlags.IsRequired(referenceCount);
                            operation.Flags.HideNotifications = InstallCountFlags.IsHideNotifications(referenceCount);
                        }
                    }
                }
            }
        }

        internal void SetQueryExecDeferralParams(OperationContext context, DeploymentOperation operation)
        {
            // Check if we want to use local policy
            if (context.UseUemDeferral)
            {
                operation.QueryExecDeferralParams = BuildQueryExecDeferralParams(context);
            }
        }

        /// <summary>
        /// Sends pending operation and app updates for a context and its dependencies. True tells
        /// SyncDirtyAppsAsync to clear the sync flags. That happens when every send succeeded, when
        /// the record cannot be opened, or when a newer operation has replaced this one. False
        /// keeps the flags: nothing pending, state -1 or Unstarted, unreadable LastOperationId, or
        /// any failed send.
        /// </summary>
        internal async Task<bool> SyncAppDataIfDirtyAsync(OperationContext context)
        {
            var operationId = context.OperationId;
            var appId = context.ManifestId;

            // Verify that the parent manifest has been updated
            if (!context.OperationFlags.HasFlag(OperationFlags.HubAppsSyncNeeded) &&
                !context.OperationFlags.HasFlag(OperationFlags.HubAppOperationsSyncNeeded))
            {
                Logger.TraceSource.Verbose($"{appId} - Sync not pending for {appId} - operation {operationId}, move on");
                return false;
            }

            if ((int)context.ExecutionState == -1 || context.ExecutionState == ExecutionPlanState.Unstarted)
            {
                Logger.TraceSource.Verbose($"{appId} {operationId} - Do not attempt to sync when the execution state is {context.ExecutionState}");
                return false;
            }

            var targetSid = context.UserSid;
            if (string.IsNullOrEmpty(targetSid))
            {
                // An empty UserSid means the operation ran in system scope, so the record is
                // opened under the system SID.
                targetSid = Sids.GetSystemSid();
            }

            if (!stateStore.OpenRecord(targetSid, appId.AsString(false), false, out var spAppRecord))
            {
                Logger.TraceSource.Warning($"{appId} - Failed to open the state store {targetSid}.");
                return true;
            }

            using (spAppRecord)
            {
                if (context.ExecutionState != ExecutionPlanState.Unstarted)
                {
                    // A detect operation is compared with the ID stored under
                    // detect.LastOperationId, any other operation with LastOperationId. A mismatch
                    // means a newer operation owns the record, so this one returns true and its
                    // flags are dropped.
                    var lastId = context.OperationType == OperationType.Detect ? "detect.LastOperationId" : "LastOperationId";

                    if (!spAppRecord.GetValue(lastId, out Guid lastOperationId))
                    {
                        Logger.TraceSource.Error($"{appId} -  Read LastOperationId failed.");
                        return false;
                    }

                    if (lastOperationId != operationId)
                    {
                        Logger.TraceSource.Information($"{appId} - {operationId} is not the latest operation.");
                        return true;
                    }
                }
                else
                {
                    Logger.TraceSource.Information($"{appId} - {operationId} EXEC_PLAN_UNSTARTED - ignore lastOperationId");
                }

                var updateSuccess = true;
                // A State of 0 means no per-phase state is recorded, so the context's stored
                // OperationStatus is used; otherwise the status is derived from the phase state.
                var currentStatus = context.State == 0 ? context.OperationStatus : context.GetStatusFromState();
                var sequenceId = GenerateNewSequenceId();

                // Each send runs independently, and a failure only sets updateSuccess to false.
                // Later sends, including those for every dependency, are still attempted in the
                // same pass.
                if (context.OperationFlags.HasFlag(OperationFlags.HubAppOperationsSyncNeeded))
                {
                    if (!await SendOperationUpdateAsync(appId, context, currentStatus, operationId.AsString(false), sequenceId).SuppressContextFlow())
                    {
                        Logger.TraceSource.Error($"{appId} - {operationId} SendOperationUpdateAsync Failed!");
                        updateSuccess = false;
                    }
                }

                if (context.OperationFlags.HasFlag(OperationFlags.HubAppsSyncNeeded))
                {
                    if (!await SendAppsUpdateAsync(appId, context, sequenceId).ConfigureAwait(false))
                    {
                        Logger.TraceSource.Error($"{appId} - {operationId} SendAppsUpdate Failed!");
                        updateSuccess = false;
                    }
                }

                foreach (var manifestId in context.DependenciesReadOnly.Select(dependencyContext => dependencyContext.ManifestId))
                {
                    // This composite key, parent operation ID followed by manifest ID, matches the
                    // suffixed IDs that GetApp reports for dependencies.
                    string dependencyOperationId = operationId.AsString(false) + manifestId.AsString(false);
                    if (context.OperationFlags.HasFlag(OperationFlags.HubAppOperationsSyncNeeded))
                    {
                        if (!await SendOperationUpdateAsync(manifestId, context, currentStatus, dependencyOperationId, sequenceId).SuppressContextFlow())
                        {
                            Logger.TraceSource.Error($"{appId} - {operationId} Dependency {manifestId} SendOperationUpdateAsync Failed!");
                            updateSuccess = false;
                        }
                    }

                    if (context.OperationFlags.HasFlag(OperationFlags.HubAppsSyncNeeded))
                    {
                        if (!await SendAppsUpdateAsync(manifestId, context, sequenceId).SuppressContextFlow())
                        {
                            Logger.TraceSource.Error($"{appId} - {operationId} Dependency {manifestId} SendAppsUpdate Failed!");
                            updateSuccess = false;
                        }
                    }
                }

                return updateSuccess;
            }
        }

        /// <summary>
        /// Builds the AppsV2 key as product code, "_", SID. A blank UserId falls back to the system
        /// SID, so a system install of product P is keyed "P_" followed by the system SID string.
        /// </summary>
        private static string GetAppsV2Key(ApplicationData appData)
        {
            return string.IsNullOrWhiteSpace(appData.UserId)
                ? $"{appData.ProductCode}_{Sids.GetSystemSid()}"
                : $"{appData.ProductCode}_{appData.UserId}";
        }

        /// <summary>
        /// Returns true only when both the Apps and AppsV2 rows exist and hold the same
        /// IsInstalled. A missing row, a mismatch or an exception returns false, which makes the
        /// caller send.
        /// </summary>
        private static async Task<bool> HubCacheHasAppIsInstalledAsync(IClient hubClient, ApplicationData appData)
        {
            try
            {
                var existing = await hubClient.GetDataAsync<ApplicationData>("Apps", appData.ProductCode).ConfigureAwait(false);
                if (existing == null || existing.IsInstalled != appData.IsInstalled)
                {
                    return false;
                }

                // Also verify the scoped (SID) entry
                var existingV2 = await hubClient.GetDataAsync<ApplicationData>("AppsV2", GetAppsV2Key(appData)).ConfigureAwait(false);
                return existingV2 != null && existingV2.IsInstalled == appData.IsInstalled;
            }
            catch (Exception ex)
            {
                // Any failure falls through to a best-effort send which will surface the underlying error
                Logger.TraceSource.Warning($"{appData.ProductCode} - Unable to read app status from Hub, sending update: {ex}");
                return false;
            }
        }

        /// <summary>
        /// Reads the IsInstalled value recorded after the last successful app send. It returns
        /// false when the record cannot be opened or the key is absent, and lastSentIsInstalled is
        /// then not meaningful.
        /// </summary>
        private bool TryGetLastSentAppIsInstalled(OperationContext context, Guid appId, out bool lastSentIsInstalled)
        {
            lastSentIsInstalled = false;

            var userSid = stateUtils.GetUserSid(context, appId, out bool isParentState);

            if (!GetAppDeploymentRecord(appId, userSid, isParentState, out var record))
            {
                return false;
            }

            using (record)
            {
                return record.GetValue("LastSentAppIsInstalled", out lastSentIsInstalled);
            }
        }

        /// <summary>
        /// Opens the record writable to store the sent value. Failures are only logged and do not
        /// change the caller's result.
        /// </summary>
        private void RecordLastSentAppIsInstalled(OperationContext context, Guid appId, bool isInstalled)
        {
            var userSid = stateUtils.GetUserSid(context, appId, out bool isParentState);

            if (!GetAppDeploymentRecord(appId, userSid, isParentState, out var record, readOnly: false))
            {
                Logger.TraceSource.Warning($"{appId} - Open App Record failed, unable to record reported app status");
                return;
            }

            using (record)
            {
                if (!record.SetValue("LastSentAppIsInstalled", isInstalled))
                {
                    Logger.TraceSource.Warning($"{appId} - Failed to record reported app status");
                }
            }
        }

        /// <summary>
        /// Derives context.Stage from the per-phase states packed in context.State. The first match
        /// in precedence order wins: final detection, then exec, then download, then first
        /// detection. For an install, exec True with no final result gives Installed and stamps
        /// LastExecTime. Detect operations instead start from the stored LastOperationStage. The
        /// record is written only for LastExecTime.
        /// </summary>
        private static void UpdateDeploymentStageAndExecTime(OperationContext context, IStateRecord appDeploymentRecord)
        {
            var stage = DeploymentStage.None;
            var shouldReadLastOperationStage = true;

            var isInstall = context.OperationType == OperationType.Install;
            var isUninstall = context.OperationType == OperationType.Uninstall;

            var updateExecTime = false;

            var finalDetection = DeploymentState.FinalDetection.GetState(context.State);
            var execDeployment = DeploymentState.ExecDeployment.GetState(context.State);
            var downloadContent = DeploymentState.DownloadContent.GetState(context.State);
            var firstDetection = DeploymentState.FirstDetection.GetState(context.State);

            var execState = context.OperationStatus.ToExecutionState();

            Logger.TraceSource.Verbose($"{context.ManifestId} - ExecState: {execState}, FirstDetection: {firstDetection}, DownloadContent: {downloadContent}, ExecDeployment: {execDeployment}, FinalDetection: {finalDetection}");

            // Install or uninstall operation.
            if (isInstall || isUninstall)
            {
                // After an uninstall, a failed final detection means the app is gone, so it maps
                // to Uninstalled; after an install, it means failure.
                if (finalDetection == State.False)
                {
                    shouldReadLastOperationStage = false;

                    if (isInstall)
                    {
                        stage = DeploymentStage.InstallFailed;
                    }
                    else
                    {
                        stage = DeploymentStage.Uninstalled;
                    }
                }
                else if (finalDetection == State.True)
                {
                    shouldReadLastOperationStage = false;

                    if (isInstall)
                    {
                        stage = DeploymentStage.Installed;
                    }
                    else
                    {
                        stage = DeploymentStage.UninstallFailed;
                    }
                }
                else if (execDeployment == State.False)
                {
                    shouldReadLastOperationStage = false;

                    if (isInstall)
                    {
                        stage = DeploymentStage.InstallFailed;
                    }
                    else
                    {
                        stage = DeploymentStage.UninstallFailed;
                    }

                    // The exec time is stamped only when the exec phase has finished (True or
                    // False) and final detection has produced no result yet.
                    updateExecTime = true;
                }
                else if (execDeployment == State.True)
                {
                    if (isInstall)
                    {
                        stage = DeploymentStage.Installed;
                    }
                    else
                    {
                        stage = DeploymentStage.Uninstalled;
                    }

                    updateExecTime = true;
                }
                else if (execDeployment == State.InProgress)
                {
                    shouldReadLastOperationStage = false;

                    if (isInstall)
                    {
                        stage = DeploymentStage.Installing;
                    }
                    else
                    {
                        stage = DeploymentStage.Uninstalling;
                    }
                }
                else if (downloadContent == State.False)
                {
                    stage = DeploymentStage.DownloadFailed;
                }
                else if (downloadContent == State.True)
                {
                    stage = DeploymentStage.Downloaded;
                }
                else if (downloadContent == State.InProgress)
                {
                    shouldReadLastOperationStage = false;
                    stage = DeploymentStage.Downloading;
                }
                else if (firstDetection != State.Unstarted)
                {
                    stage = DeploymentStage.Queued;
                }

                // Any uninstall stage that sorts below Uninstalling in the enum is raised to it,
                // so an uninstall is never reported with an earlier stage value.
                if (isUninstall && stage < DeploymentStage.Uninstalling)
                {
                    stage = DeploymentStage.Uninstalling;
                }
            }
            else
            {
                shouldReadLastOperationStage = false;

                DeploymentStage lastOperationStage;

                appDeploymentRecord.GetValue("LastOperationStage", out lastOperationStage);
                // For a detect operation the stored stage is copied into the context first. It
                // changes only if the detection result contradicts it: stored Installed or
                // UninstallFailed with first detection False becomes Uninstalled.
                context.Stage = lastOperationStage;

                if (firstDetection == State.True)
                {
                    if (lastOperationStage == DeploymentStage.Uninstalled || lastOperationStage == DeploymentStage.InstallFailed)
                    {
                        stage = DeploymentStage.Installed;
                    }
                }

                if (firstDetection == State.False)
                {
                    if (lastOperationStage == DeploymentStage.Installed || lastOperationStage == DeploymentStage.UninstallFailed)
                    {
                        stage = DeploymentStage.Uninstalled;
                    }
                }
            }

            if (stage != DeploymentStage.None)
            {
                // Only the states that left this flag true (exec True, download False or True,
                // queued) are overridden by the plan state. Completed forces a final result;
                // Aborted forces failure; a reboot suspend gives PendingReboot; a retry suspend
                // gives Deferred; a policy denial gives InstallFailed even for an uninstall.
                if (shouldReadLastOperationStage)
                {
                    // For parent operations, ExecutionPlanState results (success / failure) overrides state store.
                    if (execState == ExecutionPlanState.Completed)
                    {
                        if (isInstall)
                        {
                            stage = DeploymentStage.Installed;
                        }
                        else
                        {
                            if (firstDetection == State.False)
                            {
                                stage = DeploymentStage.Uninstalled;
                            }
                            else
                            {
                                stage = DeploymentStage.UninstallFailed;
                            }
                        }
                    }
                    else if (execState == ExecutionPlanState.Aborted)
                    {
                        if (isInstall)
                        {
                            stage = DeploymentStage.InstallFailed;
                        }
                        else
                        {
                            stage = DeploymentStage.UninstallFailed;
                        }
                    }
                    else if (execState == ExecutionPlanState.Suspended &&
                        context.SuspendState == PendingState.Reboot)
                    {
                        stage = DeploymentStage.PendingReboot;
                    }
                    // Compute the Last Stage with legacy possible statuses.
                    else if (execState == ExecutionPlanState.Suspended)
                    {
                        if (context.SuspendState == PendingState.ExecRetry ||
                            context.SuspendState == PendingState.DownloadRetry)
                        {
                            stage = DeploymentStage.Deferred;
                        }
                        else if (execState == ExecutionPlanState.Suspended &&
                            context.SuspendState == PendingState.PolicyDenied)
                        {
                            stage = DeploymentStage.InstallFailed;
                        }
                    }
                }

                // A computed Queued stage is applied only when the context is still below Queued
                // in the enum. Any other stage always replaces the context value, so Queued cannot
                // move a context that has reached Downloaded back.
                if (context.Stage < stage || stage != DeploymentStage.Queued)
                {
                    context.Stage = stage;
                }
            }

            if (updateExecTime)
            {
                // UTC in round-trip format, which GetApp reports as DeploymentTime and GetPatch
                // prefers for InstalledAt.
                appDeploymentRecord.SetValue("LastExecTime", DateTime.UtcNow.ToString("o"));
            }
        }

        /// <summary>
        /// Runs the action only when the key is present, so a missing value leaves the
        /// ApplicationData field at whatever it held before.
        /// </summary>
        private static void SetDeploymentValue<T>(IStateRecord appDeploymentRecord, string key, Action<T> action)
        {
            if (appDeploymentRecord.GetValue<T>(key, out var value))
            {
                action(value);
            }
        }

        /// <summary>
        /// Adds the manifest IDs of AutoInstall dependencies only; indexes whose info cannot be
        /// read are skipped.
        /// </summary>
        private static void UpdateDependencies(ApplicationData appData, DeploymentManifest deploymentManifest)
        {
            if (deploymentManifest.GetDependencyCount() > 0)
            {
                for (uint index = 0; index < deploymentManifest.GetDependencyCount(); index++)
                {
                    var dependencyInfo = new DeploymentManifestDependency();
                    if (deploymentManifest.GetDependencyInfo(index, out dependencyInfo))
                    {
                        if (dependencyInfo.AutoInstall)
                        {
                            appData.Dependencies.Add(dependencyInfo.DeploymentManifestId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null without calling the hub when the record has no ID under operationIdKey.
        /// </summary>
        private static async Task<DeploymentOperation> GetDeploymentOperationAsync(IClient hubClient, IStateRecord appDeploymentRecord, string operationIdKey)
        {
            if (appDeploymentRecord.GetValue<Guid>(operationIdKey, out var operationId))
            {
                return await hubClient.GetDataAsync<DeploymentOperation>("AppOperations", operationId.AsString(false)).ConfigureAwait(false);
            }
            return null;
        }

        /// <summary>
        /// RemainingDeferrals never goes negative: limit 5 with 2 used gives 3, and limit 3 with 5
        /// used gives 0. Notification text is set only when both header and message are non-empty,
        /// never just one.
        /// </summary>
        private DeploymentQueryExecDeferralParameters BuildQueryExecDeferralParams(OperationContext context)
        {
            var operationParameters = new DeploymentQueryExecDeferralParameters()
            {
                RemainingDeferrals = context.DeferralLimit > context.DeferralCurrentCount ? context.DeferralLimit - context.DeferralCurrentCount : 0,
                DeferralDeadline = context.DeferralDeadline.ToString("O")
            };

            if (!string.IsNullOrEmpty(context.DeferralHeader) && !string.IsNullOrEmpty(context.DeferralMessage))
            {
                operationParameters.NotificationHeaderText = context.DeferralHeader;
                operationParameters.NotificationMessageText = context.DeferralMessage;
            }

            return operationParameters;
        }

        /// <summary>
        /// Mutates the passed object and writes only when IsInstalled differs. An unchanged value
        /// returns true without a hub call.
        /// </summary>
        private async Task<bool> UpdateCacheDataAsync(IClient hubClient, string table, string key, bool isInstalled, ApplicationData applicationData)
        {
            if (applicationData.IsInstalled != isInstalled)
            {
                applicationData.IsInstalled = isInstalled;

                if (string.IsNullOrEmpty(await hubClient.SetDataAsync(table, key, applicationData).ConfigureAwait(false)))
                {
                    Logger.TraceSource.Warning($"{key} - Problem setting cache data");
                    return false;
                }
                else
                {
                    Logger.TraceSource.Information($"Succeeded to update cache data for '{key}'");
                }
            }
            return true;
        }

        /// <summary>
        /// Rebuilds the patch row through GetPatch and writes it to TargetedSystemUpdates under its
        /// normalized Uuid. A connection failure or an empty hash returns false.
        /// </summary>
        private async Task<bool> SendPatchUpdateAsync(OperationContext context, Guid dmId)
        {
            if (!GetPatch(context, dmId, out var patchData))
            {
                Logger.TraceSource.Warning($"{dmId} - Failed to get patch data");
                return false;
            }

            IClient hubClient = await sfdHubClient.StartAsync().SuppressContextFlow();
            if (hubClient.ConnectionState != HostConnectionState.Connected)
            {
                Logger.TraceSource.Warning($"{dmId} - HubClient failed to start for patch update. ConnectionState = {hubClient.ConnectionState}");
                return false;
            }

            Logger.TraceSource.Information($"{dmId} - Sending patch data to hub cache. operation: {context.OperationId} ArticleId: {patchData.ArticleId}, RevisionNumber: {patchData.RevisionNumber}, Uuid: {patchData.Uuid}, Status: {patchData.Status}, StatusDetail: {patchData.StatusDetail}, FailureCount: {patchData.FailureCount}, InstalledAt: {patchData.InstalledAt}, DownloadedAt: {patchData.DownloadedAt}, Action: {patchData.Action}");

            var dataHash = await hubClient.SetDataAsync("TargetedSystemUpdates", patchData.Uuid, patchData).SuppressContextFlow();

            if (string.IsNullOrEmpty(dataHash))
            {
                Logger.TraceSource.Warning($"{dmId} - Problem setting patch data");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fills the manifest- and record-derived parts of appData: content list, restart policy,
        /// version fields, UserId, InstallCount bits and install status. GetApp and
        /// GetAppFromRegistryAsync both call it, before they apply their own last-result fields.
        /// </summary>
        private void UpdateAppDataProperties(Guid appId, string userSid, ApplicationData appData, IStateRecord appDeploymentRecord, bool isParentApp, DeploymentManifest deploymentManifest, DeploymentManifestMethodID methodId)
        {
            var contentManifestId = default(Guid);

            if (deploymentManifest.GetContentManifestId(out contentManifestId) && deploymentObjectCache.GetContentManifest(contentManifestId, out var contentManifest))
            {
                foreach (var contentManifestContent in contentManifest.Contents)
                {
                    // An unparseable FileSize becomes 0. Source types are parsed ignoring case,
                    // with Unknown when no name matches. Credentials are stripped from each source
                    // URL before it is reported.
                    Content content = new Content
                    {
                        LocalName = contentManifestContent.LocalName,
                        Sha256Hash = contentManifestContent.SHA256,
                        FileSize = uint.TryParse(contentManifestContent.FileSize, out var result) ? result : 0
                    };

                    foreach (var contentManifestContentSource in contentManifestContent.Source)
                    {
                        content.Sources.Add(new ContentSource
                        {
                            Type = Enum.TryParse(contentManifestContentSource.Type, true, out SourceType convertedType) ? convertedType : SourceType.Unknown,
                            Url = UrlSanitizer.StripUserCredentials(contentManifestContentSource.Value)
                        });
                    }

                    appData.ContentInfo.Add(content);
                }
            }

            // The restart policy follows the same precedence as in GetPatch: Reboot's options
            // first, otherwise the method's ForceReboot or PerformReboot, giving a zero timeout
            // and an empty DelayAfter.
            if (reboot.GetRestartOptions(appId, out (string, uint) restartInfo))
            {
                appData.PolicyInfo = new PolicyData
                {
                    RestartInfo = new RestartData
                    {
                        SystemPromptTimeout = restartInfo.Item2,
                        DelayAfter = restartInfo.Item1
                    }
                };
            }
            else
            {
                if (deploymentManifest.GetMethod(methodId, out _, out IDictionary<string, object> methodProps))
                {
                    methodProps.TryGetValue("ForceReboot", out bool performForceReboot);
                    methodProps.TryGetValue("PerformReboot", out bool performReboot);

                    Logger.TraceSource.Information($"deploymentManifest.GetMethod({methodId}): forceReboot: {performForceReboot}, performReboot: {performReboot}");

                    if (performForceReboot || performReboot)
                    {
                        appData.PolicyInfo = new PolicyData
                        {
                            RestartInfo = new RestartData
                            {
                                SystemPromptTimeout = 0,
                                DelayAfter = string.Empty
                            }
                        };
                    }
                }
            }

            if (deploymentManifest.Identity.Version is string version)
            {
                appData.Version = version;
            }

            if (deploymentManifest.GetProperty<MSIQuery>("UPGRADECODE")?.UpgradeCode is string upgradeCode)
            {
                appData.UpgradeCode = upgradeCode;
            }

            if (deploymentManifest.Identity.DeploymentVersionUuid is string packageExUuid)
            {
                appData.DeploymentVersionUuid = packageExUuid;
            }

            // Only a parent in a non-system SID reports UserId. A dependency or a system install
            // leaves it blank, so GetAppsV2Key falls back to the system SID.
            if (!Sids.IsSystemSid(userSid) & isParentApp)
            {
                appData.UserId = userSid;
            }

            // InstallCount packs a reference count with flag bits. The Required and
            // HideNotifications bits decoded here replace the values set earlier from the context
            // or the hub.
            if (appDeploymentRecord.GetValue<uint>("InstallCount", out var referenceCount))
            {
                appData.ReferenceCount = InstallCountFlags.GetReferenceCount(referenceCount);
                appData.IsAssumeManaged = InstallCountFlags.IsAssumeManaged(referenceCount);
                appData.IsUserInstalled = InstallCountFlags.IsPermanent(referenceCount);
                appData.IsPartiallyInstalled = InstallCountFlags.IsDependencyMissing(referenceCount);
                appData.LastResult.LastOperationFlags.Required = InstallCountFlags.IsRequired(referenceCount);
                appData.LastResult.LastOperationFlags.HideNotifications = InstallCountFlags.IsHideNotifications(referenceCount);
            }

            // Set these known values if new timestamps are not present
            appData.IsUserUninstalled = false;
            appData.IsReinstalled = false;

            // With no stored IsInstalled, a nonzero reference count from InstallCount counts as
            // installed, and the uninstall and reinstall markers stay false.
            if (!appDeploymentRecord.GetValue<bool>("IsInstalled", out var isInstalled))
            {
                // wrong sid could cause this failure.
                Logger.TraceSource.Warning($" {appId} - Read IsInstalled failed, inferring from ReferenceCount");

                // Supplement any missing values with older behaviour to be safe
                isInstalled = InstallCountFlags.GetReferenceCount(referenceCount) != 0;
            }
            else
            {
                // Example: not installed with AppInstallCount 1 sets IsUserUninstalled; installed
                // with count 2 sets IsReinstalled; installed with count 1 sets neither.
                if (appDeploymentRecord.GetValue("AppInstallCount", out uint appInstallCount))
                {
                    appData.IsUserUninstalled = isInstalled == false && appInstallCount >= 1;
                    appData.IsReinstalled = isInstalled == true && appInstallCount > 1;
                }
            }

            appData.IsInstalled = isInstalled;
        }
    }
}
