/*
 * Reads the deployment state of applications from a hierarchical state store and turns it into
 * AppDeploymentInfo objects. Each app is assembled from three sources: a per-SID deployment
 * record, the operation queue under "Queue", and the app's manifest under AppManifests. The
 * per-SID record is the system SID for device context or the caller's SID for user context,
 * optionally under the Archive\ prefix. The public Get methods validate the SID or app id, then
 * call lazy iterators or the private GetApp, and all of these funnel into the GetAppInfo
 * overloads. Queue status and operation type take precedence over those stored in the record, and
 * a missing required value drops the app. Exceptions are logged by the public Get methods, which
 * then return false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Converters;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Security;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    public class LanvaRenMdmApi : ILanvaRenMdmApi
    {
        /// <summary>
        /// Every lookup below goes through this one store; no null check is made, so a null store
        /// fails on the first query.
        /// </summary>
        public LanvaRenMdmApi(IStateStore stateStore)
        {
            this.stateStore = stateStore;
        }

        /// <summary>
        /// Produces the upper-case text stored in QueuedExecutionState. Completed maps to
        /// "COMPLETE", and None or any unlisted value yields "UNKNOWN", although GetAppInfo only
        /// calls this when the state is not None.
        /// </summary>
        public static string ExecutionStateToString(ExecutionPlanState state)
        {
            switch (state)
            {
                case ExecutionPlanState.Unstarted:
                    return "UNSTARTED";
                case ExecutionPlanState.Suspended:
                    return "SUSPENDED";
                case ExecutionPlanState.Running:
                    return "RUNNING";
                case ExecutionPlanState.Aborted:
                    return "ABORTED";
                case ExecutionPlanState.Completed:
                    return "COMPLETE";
                default:
                    return "UNKNOWN";
            }
        }

        /// <summary>
        /// Returns the device-context apps from the system SID store, followed by the user's own
        /// apps. A null or empty userSid passes validation and yields only the system apps.
        /// includeHiddenApps is inverted into the omit flag, so false drops apps whose
        /// notifications are hidden. ToArray runs the lazy iterators inside the try, so store
        /// errors raised during enumeration are caught and reported as false with apps null.
        /// </summary>
        public bool GetApps(string userSid, bool includeHiddenApps, out AppDeploymentInfo[] apps)
        {
            try
            {
                if (!string.IsNullOrEmpty(userSid) && !Sids.IsValid(userSid))
                {
                    Logger.TraceSource.Error($"Invalid userSid: {userSid}!");
                    apps = null;
                    return false;
                }

                apps = GetApps(userSid, !includeHiddenApps, false).ToArray();
                return true;
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error(ex);
                apps = null;
                return false;
            }
        }

        /// <summary>
        /// Unlike GetApps, this reads only the given user's store, never the system store. An empty
        /// userSid passes validation but yields an empty array and still returns true.
        /// </summary>
        public bool GetAppsByUserSid(string userSid, bool includeHiddenApps, out AppDeploymentInfo[] apps)
        {
            try
            {
                if (!string.IsNullOrEmpty(userSid) && !Sids.IsValid(userSid))
                {
                    Logger.TraceSource.Error($"Invalid userSid: {userSid}!");
                    apps = null;
                    return false;
                }

                apps = GetAppsForUserSid(userSid, !includeHiddenApps, false).ToArray();
                return true;
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error(ex);
                apps = null;
                return false;
            }
        }

        /// <summary>
        /// Same as GetApps, but it reads the SID stores under the Archive\ prefix and the manifests
        /// under Archive\AppManifests.
        /// </summary>
        public bool GetArchivedApps(string userSid, bool includeHiddenApps, out AppDeploymentInfo[] apps)
        {
            try
            {
                if (!string.IsNullOrEmpty(userSid) && !Sids.IsValid(userSid))
                {
                    Logger.TraceSource.Error($"Invalid userSid: {userSid}!");
                    apps = null;
                    return false;
                }

                apps = GetApps(userSid, !includeHiddenApps, true).ToArray();
                return true;
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error(ex);
                apps = null;
                return false;
            }
        }

        /// <summary>
        /// Only the id's format is checked here; SID validation and exception handling happen in
        /// the private GetApp. Single-app lookups never omit apps with hidden notifications.
        /// </summary>
        public bool GetApp(string appId, string userSid, out AppDeploymentInfo app)
        {
            if (!Guid.TryParse(appId, out var appGuid))
            {
                Logger.TraceSource.Error($"Invalid appId: {appId}!");
                app = null;
                return false;
            }

            return GetApp(userSid, appGuid, false, out app);
        }

        public bool GetArchivedApp(string appId, string userSid, out AppDeploymentInfo app)
        {
            if (!Guid.TryParse(appId, out var appGuid))
            {
                Logger.TraceSource.Error($"Invalid appId: {appId}!");
                app = null;
                return false;
            }

            return GetApp(userSid, appGuid, true, out app);
        }

        /// <summary>
        /// Keeps only the root's child keys whose names look like SIDs. For example, "S-1-5-18"
        /// matches, while "Queue", "AppManifests" or "Archive" do not, because the pattern needs
        /// "S-" followed by at least two dash-separated digit groups. If the root cannot be opened,
        /// the empty result cannot be told apart from a store holding no SIDs.
        /// </summary>
        public IEnumerable<string> GetAllSidsFromRegistry()
        {
            var sids = new List<string>();
            if (!stateStore.OpenRecord(out var record))
            {
                Logger.TraceSource.Error("OpenRecord failed");
                return Enumerable.Empty<string>();
            }

            using (record)
            {
                foreach (var key in record)
                {
                    using (key)
                    {
                        // The pattern is anchored at both ends, so a key name that merely contains
                        // a SID is not taken.
                        if (Regex.IsMatch(key.Name, @"^S-\d+(-\d+)+$", RegexOptions.None, Timeout.InfiniteTimeSpan))
                        {
                            sids.Add(key.Name);
                        }
                    }
                }
            }

            return sids;
        }

        /// <summary>
        /// Tries the system SID record first, then the user's record, and finally the operation
        /// queue alone with no deployment record; the first source that yields an app wins. An app
        /// present for both device and user is therefore reported as a device app. The queue-only
        /// fallback succeeds only when the queue holds an entry for the app that carries a status.
        /// </summary>
        private bool GetApp(string userSid, Guid appGuid, bool archivedApp, out AppDeploymentInfo app)
        {
            try
            {
                if (!string.IsNullOrEmpty(userSid) && !Sids.IsValid(userSid))
                {
                    Logger.TraceSource.Error($"Invalid userSid: {userSid}!");
                    app = null;
                    return false;
                }

                var userConst = archivedApp ? @"Archive\" : string.Empty;
                var appIdStr = appGuid.AsString(false);
                if (stateStore.OpenRecord(userConst + Sids.GetSystemSid(), appIdStr, true, out var deploymentRecord))
                {
                    using (deploymentRecord)
                    {
                        if (GetAppInfo(deploymentRecord, true, false, archivedApp, out app))
                        {
                            return true;
                        }
                    }
                }

                // A system SID is skipped here because its record was already tried above.
                if (!string.IsNullOrEmpty(userSid) && !Sids.IsSystemSid(userSid) &&
                    stateStore.OpenRecord(userConst + userSid, appIdStr, true, out deploymentRecord))
                {
                    using (deploymentRecord)
                    {
                        if (GetAppInfo(deploymentRecord, false, false, archivedApp, out app))
                        {
                            return true;
                        }
                    }
                }

                // With no deployment record to show where the app lives, the device context is
                // taken from whether the caller itself is the system SID.
                return GetAppInfo(appGuid, Sids.IsSystemSid(userSid), false, out app);
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error(ex);
                app = null;
                return false;
            }
        }

        /// <summary>
        /// Lazy iterator: nothing is opened until enumeration starts, and the store stays open
        /// until enumeration ends or the enumerator is disposed. An empty SID yields nothing.
        /// </summary>
        private IEnumerable<AppDeploymentInfo> GetAppsForUserSid(string userSid, bool omitInstallNotificationHiddenApp, bool archivedApps)
        {
            var userConst = archivedApps ? @"Archive\" : string.Empty;
            if (!string.IsNullOrEmpty(userSid) &&
                stateStore.OpenStore(userConst + userSid, true, out var userDeploymentStore))
            {
                using (userDeploymentStore)
                {
                    foreach (var app in GetApps(userDeploymentStore, false, omitInstallNotificationHiddenApp, archivedApps))
                    {
                        yield return app;
                    }
                }
            }
        }

        /// <summary>
        /// System apps are yielded before user apps. No de-duplication is done, so an id present in
        /// both stores is reported twice, first with UserApp false and then with UserApp true.
        /// </summary>
        private IEnumerable<AppDeploymentInfo> GetApps(string userSid, bool omitInstallNotificationHiddenApp, bool archivedApps)
        {
            var basePath = archivedApps ? @"Archive\" : string.Empty;
            if (stateStore.OpenStore(basePath + Sids.GetSystemSid(), true, out var systemDeploymentStore))
            {
                using (systemDeploymentStore)
                {
                    foreach (var app in GetApps(systemDeploymentStore, true, omitInstallNotificationHiddenApp, archivedApps))
                    {
                        yield return app;
                    }
                }
            }

            if (!string.IsNullOrEmpty(userSid) && !Sids.IsSystemSid(userSid) &&
                stateStore.OpenStore(basePath + userSid, true, out var userDeploymentStore))
            {
                using (userDeploymentStore)
                {
                    foreach (var app in GetApps(userDeploymentStore, false, omitInstallNotificationHiddenApp, archivedApps))
                    {
                        yield return app;
                    }
                }
            }
        }

        /// <summary>
        /// Each child key is a deployment record named by its app GUID. The key stays open while
        /// the caller handles the yielded app and is disposed when the next item is requested. Keys
        /// that GetAppInfo rejects are skipped without an error.
        /// </summary>
        private IEnumerable<AppDeploymentInfo> GetApps(IStateRecord userRecord, bool isDeviceContext, bool omitInstallNotificationHiddenApp, bool archivedApps)
        {
            foreach (var registryKey in userRecord)
            {
                using (registryKey)
                {
                    if (GetAppInfo(registryKey, isDeviceContext, omitInstallNotificationHiddenApp, archivedApps, out var app))
                    {
                        yield return app;
                    }
                }
            }
        }

        /// <summary>
        /// When IsInstalled is missing, the install state is inferred from the reference count
        /// packed into installCount, and the counters are left unread. Otherwise AppInstallCount
        /// refines the flags. For example, IsInstalled false with a count of 2 marks the app
        /// user-uninstalled. IsInstalled true with a count of 1 sets neither flag, while a count of
        /// 3 marks it reinstalled. Both flags are reset by the caller before this runs, since this
        /// method only ever sets them to true.
        /// </summary>
        private bool GetIsInstalledFromDeploymentRecord(IStateRecord deploymentRecord, AppDeploymentInfo app, Guid appId, uint installCount)
        {
            bool isInstalled = false;

            if (!deploymentRecord.GetValue("IsInstalled", out isInstalled))
            {
                Logger.TraceSource.Warning($" {appId} - Read 'IsInstalled' failed, inferring from ReferenceCount");
                isInstalled = InstallCountFlags.GetReferenceCount(installCount) != 0;
            }
            else
            {
                if (deploymentRecord.GetValue("AppInstallCount", out uint installCounter))
                {
                    app.AppInstallCount = installCounter;
                    if (!isInstalled && installCounter >= 1)
                    {
                        app.IsUserUninstalled = true;
                    }

                    if ((isInstalled && installCounter > 1))
                    {
                        app.IsReinstalled = true;
                    }
                }

                if (deploymentRecord.GetValue("AppUninstallCount", out uint uninstallCount))
                {
                    app.AppUninstallCount = uninstallCount;
                }
            }

            return isInstalled;
        }

        /// <summary>
        /// The queue's operation type wins whenever it is set. GetAppInfoFromManifestRecord has
        /// already cleared it to None when the queue entry carried an execution plan state, so in
        /// that case the record's LastOperation is used.
        /// </summary>
        private OperationType GetLastOperationTypeFromDeploymentRecord(IStateRecord deploymentRecord, Guid appId, GetAppInfoResult result)
        {
            OperationType operationType;
            if (result.OperationType != OperationType.None)
            {
                operationType = result.OperationType;
            }
            else if (!deploymentRecord.GetValue("LastOperation", out operationType))
            {
                Logger.TraceSource.Warning($" Unable to read ('LastOperation') failed for app {appId}.");
            }

            return operationType;
        }

        /// <summary>
        /// Builds an app from a deployment record and passes hasDeploymentRecord true to the core
        /// overload, so apps absent from the queue still qualify. The record then fills in the
        /// status, install state, timing and error details.
        /// </summary>
        private bool GetAppInfo(IStateRecord deploymentRecord, bool isDeviceContext, bool omitInstallNotificationHiddenApp, bool archivedApp, out AppDeploymentInfo app)
        {
            if (deploymentRecord == null)
            {
                app = null;
                return false;
            }

            var appId = GuidExtensions.FromString(deploymentRecord.Name);
            deploymentRecord.GetValue("InstallCount", out uint installCount);
            if (!GetAppInfo(appId, isDeviceContext, omitInstallNotificationHiddenApp, true, installCount, archivedApp, out var result))
            {
                app = null;
                return false;
            }

            app = result.App;

            // The queue status takes precedence; LastStatusCode fills it only when the queue gave
            // None. result is a local copy here, so the update affects only this method.
            if (result.Status == OperationStatus.None &&
                !deploymentRecord.GetValue("LastStatusCode", out result.Status))
            {
                Logger.TraceSource.Warning($" Unable to read ('LastStatusCode') failed for app {appId}.");
            }

            // An app with neither a queue entry nor a stored status code is dropped.
            if (result.Status == OperationStatus.None && !result.IsInQueue)
            {
                Logger.TraceSource.Error($"App {appId} not in queue and no LastStatusCode, filtering this one out!");
                app = null;
                return false;
            }

            // Replaces the queue-only status that the core overload put on the app with the merged
            // value.
            app.Status = (uint) result.Status;

            app.IsReinstalled = false;
            app.IsUserUninstalled = false;
            var isInstalled = GetIsInstalledFromDeploymentRecord(deploymentRecord, app, appId, installCount);
            app.IsInstalled = isInstalled;
            // The dependency-missing flag is read from the same packed installCount as the
            // reference count and the hide-notifications flag.
            app.IsDependencyMissing = InstallCountFlags.IsDependencyMissing(installCount);
            var lastOperationType = GetLastOperationTypeFromDeploymentRecord(deploymentRecord, appId, result);
            if (lastOperationType != OperationType.None)
            {
                app.LastAction = lastOperationType.ToAction();
            }

            if (deploymentRecord.GetValue("LastDeploymentTime", out string lastDeploymentTime))
            {
                app.LastDeploymentTime = lastDeploymentTime;
            }


            // Zero is treated as no error, so LastError keeps its default.
            if (deploymentRecord.GetValue("LastErrorHRESULT", out int lastError) && lastError != 0)
            {
                app.LastError = lastError;
            }

            if (deploymentRecord.GetValue("LastErrorDesc", out string lastErrorDesc))
            {
                app.LastErrorDesc = lastErrorDesc;
            }

            // The record's parent id replaces any parent id that a queue dependency supplied in
            // GetAppInfoFromManifestRecord.
            if (deploymentRecord.GetValue("LastParentDeploymentId", out Guid lastParentId))
            {
                app.LastParentId = lastParentId.AsString(false);
            }

            return true;
        }

        /// <summary>
        /// Queue-only wrapper: it passes no deployment record, an install count of zero and
        /// non-archived manifests, and returns just the app.
        /// </summary>
        private bool GetAppInfo(Guid appId, bool isDeviceContext, bool omitHideNotificationsApps, out AppDeploymentInfo app)
        {
            if (GetAppInfo(appId, isDeviceContext, omitHideNotificationsApps, false, 0, false, out var result))
            {
                app = result.App;
                return true;
            }
            app = null;
            return false;
        }

        /// <summary>
        /// Core builder shared by both paths. It queries the queue, then rejects the app when it is
        /// in neither the queue nor a record, or when it has no record and no queue status. It then
        /// creates the app with its id, execution state and queue status, opens the manifest,
        /// applies the hidden filter and copies the manifest fields. An app in the queue with
        /// status None still passes when a record exists, and the record overload then supplies its
        /// status.
        /// </summary>
        private bool GetAppInfo(Guid appId, bool isDeviceContext, bool omitHideNotificationsApps, bool hasDeploymentRecord,  uint installCount, bool archivedApp, out GetAppInfoResult result)
        {
            result.IsInQueue = GetAppInfoFromOperationQueue(appId, out bool installAppNotificationsHidden,
                out ExecutionPlanState executionState, out result.OperationType, out result.Status,
                out Guid parentAppId);
            
            if (!result.IsInQueue)
            {
                if (!hasDeploymentRecord)
                {
                    result.App = null;
                    return false;
                }

                Logger.TraceSource.Verbose($"No related app info found in operation queue for app {appId}.");
            }

            if (result.Status == OperationStatus.None && !hasDeploymentRecord)
            {
                Logger.TraceSource.Error($"App {appId} not in deployment store and no StatusCode in operation queue, filtering this one out!");
                result.App = null;
                return false;
            }

            result.App = new AppDeploymentInfo
            {
                Id = appId.AsString(false),
            };

            if (executionState != ExecutionPlanState.None)
            {
                result.App.QueuedExecutionState = ExecutionStateToString(executionState);
            }

            result.App.Status = (uint)result.Status;

            var userConst = archivedApp ? @"Archive\" : string.Empty;
            // A missing manifest drops the app even when a deployment record exists.
            if (!stateStore.OpenRecord(userConst + "AppManifests", appId.AsString(false), true, out var dmRecord))
            {
                Logger.TraceSource.Error($"Unable to open app manifest record for app {appId}.");
                result.App = null;
                return false;
            }

            using (dmRecord)
            {
                result.App.InstallCount = installCount;
                // Either source of the hidden flag is enough to omit the app. For example, with
                // omitting on, a clear install-count flag and a queue entry marked hidden, the app
                // is still omitted.
                bool hideNotifications = InstallCountFlags.IsHideNotifications(installCount);

                if (omitHideNotificationsApps && (hideNotifications || installAppNotificationsHidden))
                {
                    Logger.TraceSource.Information(
                        $"Omitting app {appId}. (installCountFlag: {hideNotifications}, installNotificationHidden: {installAppNotificationsHidden}");
                    result.App = null;
                    return false;
                }

                return GetAppInfoFromManifestRecord(dmRecord, appId, isDeviceContext, executionState, parentAppId, ref result);
            }
        }

        /// <summary>
        /// Name and Version are required, and UpgradeCode is optional. The hash is computed from
        /// the app id and version and stored as hex text.
        /// </summary>
        private bool GetAppInfoFromManifestRecord(IStateRecord dmRecord, Guid appId, bool isDeviceContext, ExecutionPlanState executionState, Guid parentAppId, ref GetAppInfoResult result)
        {
            if (!dmRecord.GetValue("Name", out string appName))
            {
                Logger.TraceSource.Error($"Unable to read name from app manifest record for app {appId}.");
                result.App = null;
                return false;
            }

            result.App.Name = appName;
            if (!dmRecord.GetValue("Version", out string version))
            {
                Logger.TraceSource.Error(
                    $"Unable to read version from app manifest record for app {appId}.");
                result.App = null;
                return false;
            }

            result.App.Version = version;
            Crypto.GetVersionSHA1Hash(appId, version, true, out var appHash);
            result.App.Hash = ByteConverter.ToHexString(appHash);

            if (dmRecord.GetValue("UpgradeCode", out string upgradeCode))
            {
                result.App.UpgradeCode = upgradeCode;
            }

            result.App.UserApp = !isDeviceContext;

            // result is passed by ref, so clearing the operation type here reaches the caller,
            // which then falls back to the record's LastOperation.
            if (executionState != ExecutionPlanState.None)
            {
                result.OperationType = OperationType.None;
            }

            // parentAppId is non-empty only when the queue matched the app as a dependency of
            // another operation.
            if (!parentAppId.IsEmpty())
            {
                result.App.LastParentId = parentAppId.AsString(false);
            }

            return true;
        }

        /// <summary>
        /// Scans the queue in store order and returns at the first operation that matches the app,
        /// either directly or through one of its dependencies. All outputs are defaulted first, so
        /// every false return leaves None, Empty or false. A direct match supplies the execution
        /// state and hidden flag. A dependency match supplies the parent id and the dependency's
        /// own operation type and status, leaving the execution state None and the hidden flag
        /// false.
        /// </summary>
        private bool GetAppInfoFromOperationQueue(Guid appId, out bool installNotificationHidden, out ExecutionPlanState executionState, out OperationType operationType, out OperationStatus status, out Guid parentAppId)
        {
            parentAppId = Guid.Empty;
            installNotificationHidden = false;
            executionState = ExecutionPlanState.None;
            operationType = OperationType.None;
            status = OperationStatus.None;

            if (!stateStore.OpenStore(@"Queue", true, out var operationQueue))
            {
                Logger.TraceSource.Error($"Unable to open operation stroe for {appId}.");
                return false;
            }

            using (operationQueue)
            {
                // Select is lazy, so OperationContext wrappers are created only as far as the scan
                // gets. Each one is disposed by the using below, including on an early return.
                foreach (var operation in operationQueue.Select(r => new OperationContext(r)))
                {
                    using (operation)
                    {
                        // Within one operation, a direct match is checked before that operation's
                        // dependencies.
                        if (operation.ManifestId == appId)
                        {
                            Logger.TraceSource.Information($"Found matching operation {operation.OperationId} in queue. appId {appId}, user: {operation.UserSid}.");
                            operationType = operation.OperationType;
                            executionState = operation.ExecutionState;
                            status = operation.OperationStatus;
                            installNotificationHidden = operation.IsInstallAppNotificationsHidden;
                            return true;
                        }

                        if (!operation.GetDependency(appId, true, out var dependency))
                        {
                            continue;
                        }

                        using (dependency)
                        {
                            Logger.TraceSource.Information($"Found matching dependency in operation queue {operation.OperationId}. appId {appId}, user: {operation.UserSid}.");

                            // This case is only logged; the dependency's data is returned either
                            // way.
                            if (operation.RelatedManifestId != appId)
                            {
                                Logger.TraceSource.Verbose(
                                    $"Dependency app {appId} processing completed and still in queue {operation.OperationId} .");
                            }

                            parentAppId = dependency.ParentManifestId;
                            operationType = dependency.OperationType;
                            status = dependency.OperationStatus;
                            return true;
                        }
                    }
                }

                Logger.TraceSource.Warning($"No related operation record found for {appId}!");
            }

            return false;
        }

        private readonly IStateStore stateStore;

        /// <summary>
        /// Mutable struct filled by several helpers through out and ref parameters. In the
        /// deployment-record overload of GetAppInfo it is a local, so changes made there stay
        /// local.
        /// </summary>
        private struct GetAppInfoResult
        {
            public AppDeploymentInfo App;
            public OperationType OperationType;
            public OperationStatus Status;
            public bool IsInQueue;
        }
    }
}
