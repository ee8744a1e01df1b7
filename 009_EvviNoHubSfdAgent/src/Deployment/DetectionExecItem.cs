/*
 * Runs an application's detection step within a deployment. It loads the manifest, builds a child
 * execution (condition evaluation or deploy, chosen by the manifest's detection method) and runs
 * it. It then checks other deployments that share the manifest's upgrade code for a higher
 * installed version. Those deployments are listed per user SID in the state store, and each one is
 * detected again under that user's logged-on token. For a root app on first detection, a Windows
 * Installer lookup by upgrade code acts as a fallback. Initialize must run before anything that
 * reads the manifest or the child execution, and ExecuteAsync, RollbackAsync and Cancel each call
 * it first.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Common.Converters;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Deployment.Cache;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Schemas;
using EvviNo.Hub.SfdAgent.Security;
using EvviNo.Hub.SfdAgent.Utils;
using EvviNo.Hub.HubApi.Apps;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    /// Wraps a child execution item and reinterprets its result according to the deployment state,
    /// whether the item is a root or a dependency, and whether a higher version is installed.
    /// </summary>
    public class DetectionExecItem : ExecutionItem
    {
        /// <summary>
        /// Set to true only in the root first-detection conflict branch of ExecuteAsync; nothing in
        /// this class sets it back to false.
        /// </summary>
        public bool IsHigherVersionAlreadyInstalledResult { get; private set; }

        /// <summary>
        /// Used for the status description and the execution log. The trace message in ExecuteAsync
        /// spells out the same text inline, so changing this constant does not change that trace.
        /// </summary>
        public const string HigherVersionAlreadyInstalledMessage =
            "A newer version of this application is already installed";

        public DetectionExecItem(IExecutionPlan executionPlan, ExecutionRecord executionRecord)
            : base(executionPlan, executionRecord)
        {
        }

        /// <summary>
        /// The injected services must be assigned before ExecuteAsync, RollbackAsync or Cancel
        /// runs; Initialize reads DeploymentObjectCache straight away.
        /// </summary>
        public IDeploymentObjectCache DeploymentObjectCache { get; set; }
        public ICacheUtility DeploymentCacheUtility { get; set; }
        public IStateStore StateStore { get; set; }
        public IAccessControl AccessControl { get; set; }
        public IAppDataFolder AppDataFolder { get; set; }
        public ISys Sys { get; set; }
        public IRuleEvaluator RuleEvaluator { get; set; }

        /// <summary>
        /// Filled by Initialize. Until then Detection returns an empty string, and the
        /// version-detection helpers would dereference null.
        /// </summary>
        private DeploymentManifest deploymentManifest;
        /// <summary>
        /// The child execution created once by Initialize; its non-null value is what makes
        /// Initialize return early on later calls.
        /// </summary>
        private IExecutionItem execution;

        private string Detection => GetDetection(deploymentManifest);

        /// <summary>
        /// Example: RootManifestId = A and ManifestId = B gives a dependency. An empty
        /// RootManifestId, or one equal to ManifestId, gives a root.
        /// </summary>
        private bool IsDependency => !ExecutionRecord.RootManifestId.IsEmpty() &&
            ExecutionRecord.ManifestId != ExecutionRecord.RootManifestId;

        public override async Task<(uint, uint, bool)> ExecuteAsync(
            CancellationToken cancellationToken)
        {
            try
            {
                // The state is read before the child runs, so the reason code reflects the state
                // this item was started in.
                var state = ExecutionRecord.GetState();
                ExStatus.ReasonCode = state == DeploymentState.FirstDetection
                    ? ExReasonCode.FirstDetection
                    : ExReasonCode.FinalDetection;
                if (!Initialize())
                {
                    ExStatus.Description = string.Format("<{0}> Failed to initialize detection", state);
                    ExStatus.SealTimestamp();
                    return (0x80004005u, 0, false);
                }

                ExecutionLogger?.Log(0, string.Format("Running {0} detection {1}", Detection, ExecutionRecord.ManifestId));

                var (result, status, success) = await execution.ExecuteAsync(cancellationToken).SuppressContextFlow();
                // From here on this item reports the child's status, which replaces the reason
                // code set above.
                ExStatus = execution.ExStatus;

                // States are read again after the child ran, because later decisions depend on the
                // state as it stands now.
                var currentState = ExecutionRecord.GetState();
                var dependencyState = ExecutionRecord.GetDependencyState();
                
                var appType = IsDependency ? "Dependency" : "Root";
                var detectionSource = "StateStore";
                bool higherVersionInstalled =
                    await DetectAppVersionsAsync(ExecutionRecord.ManifestId, success && currentState == DeploymentState.FinalDetection).SuppressContextFlow();

                // Windows Installer is consulted only when the child failed, the item is a root,
                // the state is first detection, and the record's Argument cast to bool is true.
                var canUseMsiFallback =
                    !success &&
                    !IsDependency &&
                    currentState == DeploymentState.FirstDetection &&
                    ExecutionRecord.Argument.CastTo<bool>();

                if (!higherVersionInstalled && canUseMsiFallback)
                {
                    higherVersionInstalled = DetectHigherVersionFromWindowsInstaller();

                    if (higherVersionInstalled)
                    {
                        detectionSource = "WindowsInstaller";
                    }
                }

                // A higher version only changes the outcome when the child's detection failed. A
                // successful detection returns its own result further down.
                if (higherVersionInstalled && !success)
                {
                    // A dependency whose Argument is true counts as satisfied by the higher
                    // version, but only on first detection or during dependency evaluation. In
                    // every other case it falls through to the child's result.
                    if (IsDependency && ExecutionRecord.Argument.CastTo<bool>())
                    {
                        if (currentState == DeploymentState.FirstDetection || dependencyState == DeploymentState.DependencyEvalDeployment)
                        {
                            Logger.TraceSource.Information(
                                "Higher version detected. AppType=" + appType + ", " +
                                string.Format("RootManifestId={0}, ", ExecutionRecord.RootManifestId) +
                                string.Format("ManifestId={0}, ", ExecutionRecord.ManifestId) +
                                string.Format("State={0}, ", currentState) +
                                string.Format("DependencyState={0}, ", dependencyState) +
                                "Source=" + detectionSource + ", " +
                                "Action=ReturnSuccess");

                            // Reports success even though the child's detection failed.
                            return (0u, 0, true);
                        }
                    }
                    else if (!IsDependency && currentState == DeploymentState.FirstDetection)
                    {
                        Logger.TraceSource.Information(
                            "Higher version detected. AppType=Root, " +
                            string.Format("ManifestId={0}, ", ExecutionRecord.ManifestId) +
                            string.Format("State={0}, ", currentState) +
                            "Source=" + detectionSource + ", " +
                            "Action=ReturnConflictStop, " +
                            "Message='A newer version of this application is already installed'");

                        // The status comes from the child and is checked for null before it is
                        // rewritten with the conflict description.
                        if (ExStatus != null)
                        {
                            ExStatus.ReasonCode = ExReasonCode.FirstDetection;
                            ExStatus.Description = string.Format(
                                "<{0}> {1}",
                                currentState,
                                HigherVersionAlreadyInstalledMessage);
                            ExStatus.SealTimestamp();
                        }

                        IsHigherVersionAlreadyInstalledResult = true;

                        ExecutionLogger?.Log(0, HigherVersionAlreadyInstalledMessage);

                        // Returns the failure code together with a true success flag, and sets
                        // IsHigherVersionAlreadyInstalledResult, so callers can tell this conflict
                        // apart from an ordinary failure.
                        return (0x80004005u, 0, true);
                    }
                }

                // Extracted contents are cleaned up only on final detection, on every path that
                // reaches this point.
                if (this.ExecutionRecord.GetState() == DeploymentState.FinalDetection)
                {
                    DeleteExtractedContentsFromCache();
                }
                return (result, status, success);
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error(ex);
                return (0x80004005u, 0, false);
            }
        }

        public override bool ShouldRollBack()
        {
            // Always asks to be rolled back, whatever the outcome of ExecuteAsync.
            return true;
        }

        public override async Task RollbackAsync()
        {
            // Initializes on demand, so rollback also works on an item that never executed, as
            // long as its manifest loads.
            if (!Initialize())
            {
                return;
            }

            ExecutionLogger?.Log(0, string.Format("Running {0} rollback {1}", Detection, ExecutionRecord.ManifestId));
            // Base rollback runs before the child's rollback.
            await base.RollbackAsync().SuppressContextFlow();
            if (execution != null)
            {
                await execution.RollbackAsync().SuppressContextFlow();
            }
        }

        public override void Cancel()
        {
            // Cancelling an item that never ran still loads the manifest and creates the child,
            // only so that the cancel can be forwarded.
            if (!Initialize())
            {
                return;
            }
            execution.Cancel();   // Send to the child executor
        }

        /// <summary>
        /// Returns the label used in log lines: "Conditional" when the manifest's detection method
        /// is a condition, otherwise "Deploy", and an empty string when no manifest is given.
        /// </summary>
        private string GetDetection(DeploymentManifest deploymentManifest)
        {
            if (deploymentManifest == null)
            {
                return string.Empty;
            }
            return !deploymentManifest.IsDetectionMethodCondition() ? "Deploy" : "Conditional";
        }

        /// <summary>
        /// Idempotent. The second and later calls only log a warning and return true, so the
        /// manifest and child are created once per item.
        /// </summary>
        private bool Initialize()
        {
            if (execution != null)
            {
                Logger.TraceSource.Warning(string.Format("{0} already initialized!", execution));
                return true;
            }

            if (!DeploymentObjectCache.GetDeploymentManifest(ExecutionRecord.ManifestId, out this.deploymentManifest))
            {
                this.ExecutionLogger?.Log(0, "Failed to load deployment manifest");
                return false;
            }

            var record = this.ExecutionRecord.Copy();
            // Argument and ExecutionId follow the same condition/deploy choice as
            // RunAppDetectionAsync, which builds records for other apps the same way.
            record.Argument = this.deploymentManifest.IsDetectionMethodCondition() ? 1u : 2u;
            record.ExecutionId = this.deploymentManifest.IsDetectionMethodCondition()
                ? ExecutionGuids.ConditionEvalExecution
                : ExecutionGuids.DeployExecution;
            this.execution = this.ExecutionPlan.GetExecution(record);
            ((IDetectExecutionPlanItem)execution).IsDetection = true;
            return true;
        }

        /// <summary>
        /// Returns true when any other deployment with the same upgrade code is detected at a
        /// higher version than the current manifest. Every matching record is processed rather than
        /// stopping at the first hit, so each one also gets its required flag cleared.
        /// </summary>
        private async Task<bool> DetectAppVersionsAsync(Guid currAppDeploymentId, bool deleteOldProducts)
        {
            var higherVersionFound = false;
            if (!this.deploymentManifest.GetUpgradeCode(out var currAppUpgradeCode))
            {
                Logger.TraceSource.Error(
                    string.Format("Failed to fetch the upgrade code for currentApp {0}", currAppDeploymentId));
                return false;
            }

            if (!this.StateStore.OpenRecord(out var stateStore))
            {
                Logger.TraceSource.Error("OpenRecord failed");
                return false;
            }

            // A failed parse is only a warning and leaves currentAppVersion null. DetectAppAsync
            // then never reports a higher version, and DeleteOldAppFromCache keeps the cache,
            // because a null current version never compares as greater.
            if (!VersionConverter.TryParse(this.deploymentManifest.Identity?.Version, out var currentAppVersion))
            {
                Logger.TraceSource.Warning(
                    "Unable to convert '" + this.deploymentManifest.Identity?.Version +
                    "' to Version for app " + this.deploymentManifest.Identity?.Id + ".");
            }
            using (stateStore)
            {
                using var sidEnumerator = stateStore.GetEnumerator();
                while (sidEnumerator.MoveNext())
                {
                    using var appRecord = sidEnumerator.Current;
                    // Only top-level records named like SID strings are treated as per-user
                    // containers; others are skipped.
                    if (!appRecord.Name.StartsWith("S-"))
                        continue;
                    // Enumerate the deployment records for each user
                    using var appEnumerator = appRecord.GetRecords(false).GetEnumerator();
                    while (appEnumerator.MoveNext())
                    {
                        // The using declarations are scoped to the loop body, so each record is
                        // disposed at the end of its iteration.
                        using var appDeploymentRecord = appEnumerator.Current;
                        var appDeploymentId = appDeploymentRecord.Name.FromString();
                        // The record's name is parsed as the deployment ID, and the app's own
                        // deployment is skipped.
                        if (appDeploymentId == currAppDeploymentId) continue;

                        if (!this.DeploymentObjectCache.GetDeploymentManifest(
                            appDeploymentId,
                            out var deploymentManifest))
                        {
                            Logger.TraceSource.Error(
                                string.Format("Failed to load deployment manifest for {0}", appDeploymentId));
                            continue;
                        }
                        if (!deploymentManifest.GetUpgradeCode(out var upgradeCode))
                        {
                            Logger.TraceSource.Error(string.Format("Failed to fetch upgrade code for {0}", appDeploymentId));
                            continue;
                        }
                        // Only deployments sharing the current upgrade code count as versions of
                        // the same product. Records skipped before this point keep their required
                        // flag.
                        if (upgradeCode != currAppUpgradeCode) continue;
                        if (!Sids.GetSid(appRecord.Name, out var targetSid))
                        {
                            Logger.TraceSource.Error("SidStringToCSid failed");
                            continue;
                        }

                        var appDetected = await DetectAppAsync(
                                deleteOldProducts,
                                currAppUpgradeCode,
                                currentAppVersion,
                                targetSid,
                                appDeploymentRecord,
                                appDeploymentId,
                                deploymentManifest)
                            .ConfigureAwait(false);

                        if (appDetected)
                        {
                            higherVersionFound = true;
                        }

                        // Runs for every record with a matching upgrade code, whether or not it
                        // was detected.
                        DisableRequiredAppCheck(appDeploymentRecord);
                    }
                }
            }
            return higherVersionFound;
        }

        /// <summary>
        /// Enumerates Windows Installer products related to the upgrade code, using index 0, 1, 2
        /// and so on until GetMsiRelatedProduct returns false. It returns true at the first product
        /// whose installed version is above the manifest version. Products whose version cannot be
        /// read are skipped, and any exception gives false.
        /// </summary>
        private bool DetectHigherVersionFromWindowsInstaller()
        {
            try
            {
                var currentState = this.ExecutionRecord.GetState();
                var isInstall = this.ExecutionRecord.Argument.CastTo<bool>();
                // Repeats the eligibility rules of ExecuteAsync's fallback check, so the method
                // returns false by itself when called outside those conditions.
                if (IsDependency || currentState != DeploymentState.FirstDetection || !isInstall)
                {
                    ExecutionLogger?.Log(0,
                        string.Format(
                            "MSI fallback skipped. IsDependency={0}, State={1}, IsInstall={2}",
                            IsDependency,
                            currentState,
                            isInstall));
                    return false;
                }

                if (!deploymentManifest.GetUpgradeCode(out var currAppUpgradeCode))
                {
                    ExecutionLogger?.Log(0,
                        string.Format(
                            "MSI fallback skipped: failed to get UpgradeCode for current app {0}.",
                            ExecutionRecord.ManifestId));
                    return false;
                }

                if (!VersionConverter.TryParse(
                        deploymentManifest.Identity?.Version,
                        out var currentAppVersion))
                {
                    var message =
                        string.Format(
                            "MSI fallback skipped: failed to parse current app version '{0}' for app {1}.",
                            deploymentManifest.Identity?.Version,
                            ExecutionRecord.ManifestId);

                    ExecutionLogger?.Log(0, message);
                    return false;
                }

                // Formats the upgrade code in brace form and upper case, for example
                // {XXXXXXXX-XXXX-XXXX-XXXX-XXXXXXXXXXXX}.
                var upgradeCodeString = currAppUpgradeCode.ToString("B").ToUpperInvariant();

                ExecutionLogger?.Log(0,
                    string.Format(
                        "MSI fallback started. UpgradeCode={0}, CurrentVersion={1}",
                        upgradeCodeString,
                        currentAppVersion));

                var index = 0;

                while (Sys.GetMsiRelatedProduct(upgradeCodeString, index, out var productCode))
                {
                    if (!Sys.GetMsiProductVersion(productCode, out var installedVersion, out var hasVersion) ||
                        !hasVersion)
                    {
                        ExecutionLogger?.Log(0,
                            "Failed to read installed MSI Version for product " + productCode + ".");

                        // The index must still advance on a skipped product; otherwise the same
                        // product would be queried forever.
                        index++;
                        continue;
                    }

                    ExecutionLogger?.Log(0,
                        string.Format(
                            "MSI fallback candidate found. ProductCode={0}, InstalledVersion={1}, CurrentVersion={2}",
                            productCode,
                            installedVersion,
                            currentAppVersion));

                    if (installedVersion > currentAppVersion)
                    {
                        ExecutionLogger?.Log(0,
                            string.Format(
                                "MSI fallback detected higher version. ProductCode={0}, InstalledVersion={1}, CurrentVersion={2}",
                                productCode,
                                installedVersion,
                                currentAppVersion));

                        return true;
                    }

                    index++;
                }

                ExecutionLogger?.Log(0,
                    "MSI fallback did not find a higher installed version for UpgradeCode=" +
                    upgradeCodeString + ".");

                return false;
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
                ExecutionLogger?.Log(0, "MSI fallback threw exception: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Only a negative result has an effect: the plan is told to mark the previous app as not
        /// installed for that user in the hub cache. A positive result is only logged.
        /// </summary>
        private async Task OnPreviousAppVersionDetectionResultAsync(string prevAppId, bool detected, SecurityIdentifier targetSid)
        {
            var detectedStr = detected ? "detected" : "not detected";
            ExecutionLogger?.Log(0, "Previous app version " + prevAppId + " " + detectedStr + ".");

            // For updated case, update the cache to say that the app is not installed
            if (!detected)
            {
                ExecutionLogger?.Log(0, "Updating the hub cache for previous app " + prevAppId + "...");
                await this.ExecutionPlan.OnHubCacheAppUpdateAsync(this, prevAppId, false, targetSid).SuppressContextFlow();
            }
        }

        /// <summary>
        /// Returns true only when the previous app is still detected and its recorded Version is
        /// above the current one. For example, a recorded 3.0 against a current 2.0, with detection
        /// succeeding, gives true.
        /// </summary>
        private async Task<bool> DetectAppAsync(bool deleteOldProducts,
                                                Guid currAppUpgradeCode,
                                                Version currentAppVersion,
                                                SecurityIdentifier targetSid,
                                                IStateRecord appRecord,
                                                Guid appDeploymentId,
                                                DeploymentManifest deploymentManifest)
        {
            // A record without an IsInstalled value is skipped entirely: nothing is detected,
            // nothing is deleted.
            if (!appRecord.GetValue("IsInstalled", out bool isInstalled))
            {
                Logger.TraceSource.Error("Reading install status failed");
                return false;
            }

            bool success = false;
            bool detected = false;

            if (isInstalled)
            {
                var traceLine = "Running " + GetDetection(deploymentManifest) +
                                " detection for a previous app version. " +
                                $"AppID: {appDeploymentId}, TargetSID: {targetSid.Value}";
                ExecutionLogger?.Log(0, traceLine);
                (success, detected) = await RunAppDetectionAsync(appDeploymentId, targetSid, deploymentManifest).SuppressContextFlow();

                if (success)
                {
                    appRecord.SetValue("IsInstalled", detected);
                    await OnPreviousAppVersionDetectionResultAsync($"{{{appDeploymentId}}}", detected, targetSid).SuppressContextFlow();
                }
            }
            // The version check runs when the app was recorded as not installed, or when detection
            // succeeded. A failed detection of an installed app leaves everything unchanged.
            if (!isInstalled || success)
            {
                if (appRecord.GetValue("Version", out Version oldAppVersion))
                {
                    // Removes the old product's cache when it was not detected and cleanup is
                    // enabled (child succeeded in final detection). Records marked not installed
                    // also qualify, because detected stays false for them.
                    if (!detected && deleteOldProducts)
                    {
                        DeleteOldAppFromCache(deploymentManifest, currentAppVersion, oldAppVersion, currAppUpgradeCode);
                    }

                    if (detected && currentAppVersion != null && oldAppVersion > currentAppVersion)
                    {
                        Logger.TraceSource.Information(
                            $"Higher version ({oldAppVersion}) product found for app {this.deploymentManifest.Identity?.Id}. " +
                            $"Current Deployment Version: {currentAppVersion}");
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Clears the required bit in the record's InstallCount and writes it back only when the
        /// bit was set, so records without the value or flag are untouched.
        /// </summary>
        private  void DisableRequiredAppCheck(IStateRecord appRecord)
        {
            if (appRecord.GetValue("InstallCount", out uint installCount))
            {
                if (InstallCountFlags.IsRequired(installCount))
                {
                    InstallCountFlags.ClearRequired(ref installCount);
                    appRecord.SetValue("InstallCount", installCount);
                }
            }
        }

        /// <summary>
        /// Removes the old app's content cache only when the current version is strictly higher.
        /// For example, current 2.0 and old 1.5 removes it, while equal versions or a higher old
        /// version keep it. Returns the RemoveCache result, otherwise false.
        /// </summary>
        private bool DeleteOldAppFromCache(DeploymentManifest deploymentManifest,
                                           Version appVersion, Version oldAppVersion,
                                           Guid upgradeCode)
        {
            if (appVersion > oldAppVersion)
            {
                if (deploymentManifest.GetContentManifestId(out var contentManifestId))
                {
                    var result = DeploymentCacheUtility.RemoveCache(contentManifestId);
                    Logger.TraceSource.Information(
                        $"App (UpgradeCode: {upgradeCode}, ProductCode: {deploymentManifest?.Identity?.Id}) " +
                        $"removed from cache: {result}");
                    return result;
                }
                else
                {
                    Logger.TraceSource.Error(
                        $"Not removing app (UpgradeCode: {upgradeCode}, ProductCode: {deploymentManifest?.Identity?.Id} from cache. " +
                        $"Unable to get GetContentManifestId.");
                }
            }
            else
            {
                Logger.TraceSource.Warning(
                    $"App (UpgradeCode: {upgradeCode}, ProductCode: {deploymentManifest?.Identity?.Id} " +
                    $"version {oldAppVersion}) is higher than current version {appVersion}. Not removing cache.");
            }
            return false;
        }

        /// <summary>
        /// The first value tells whether detection could run at all; the second is the child's
        /// success flag, used as "detected".
        /// </summary>
        private async Task<(bool success, bool detected)> RunAppDetectionAsync(Guid appDeploymentId,
                                                                    SecurityIdentifier targetSid,
                                                                    DeploymentManifest deploymentManifest)
        {
            if (!GetService(out ITargetUser targetUser))
            {
                Logger.TraceSource.Error("QUERY_DEPLOYMENT_HOST ITargetUser failed");
                return (false, false);
            }
            if (!targetSid.QueryUserLoggedOnToken(out var userAccessToken))
            {
                Logger.TraceSource.Error($"QueryUserLoggedOnToken failed for {targetSid}");
                return (false, false);
            }
            // The local execution shadows the field, so detecting another app never replaces this
            // item's own child.
            SafeAccessTokenHandle savedToken = null;
            IExecutionItem execution = null;
            try
            {
                if (!targetUser.SetAccessToken(userAccessToken, out savedToken))
                {
                    Logger.TraceSource.Error("SetAccessToken failed");
                    return (false, false);
                }
                // A fresh record carries only the other app's ID and the condition/deploy choice,
                // unlike Initialize, which starts from this item's record.
                var record = new ExecutionRecord
                {
                    ManifestId = appDeploymentId,
                    Argument = deploymentManifest.IsDetectionMethodCondition() ? 1u : 2u,
                    ExecutionId = deploymentManifest.IsDetectionMethodCondition()
                        ? ExecutionGuids.ConditionEvalExecution
                        : ExecutionGuids.DeployExecution,
                };
                execution = ExecutionPlan.GetExecution(record);

                // Uses this item's CancellationToken property, not the token passed to
                // ExecuteAsync.
                var (_, _, success) = await execution.ExecuteAsync(CancellationToken).SuppressContextFlow();
                return (true, success);
            }
            finally
            {
                // Restores the previously saved token and disposes the user token and the
                // temporary execution, whether the detection returned or threw.
                targetUser.SetAccessToken(savedToken, out _);
                userAccessToken?.Dispose();
                execution?.Dispose();
            }
        }

        /// <summary>
        /// Only the extracted contents tied to the manifest's content manifest ID are deleted. If
        /// that ID cannot be obtained, the method logs and does nothing.
        /// </summary>
        private void DeleteExtractedContentsFromCache()
        {
            Logger.TraceSource.Information("Deleting extracted contents from cache (zip files only).");
            if (!this.deploymentManifest.GetContentManifestId(out var contentManifestUuid))
            {
                Logger.TraceSource.Error(string.Format("Failed to GetContentManifestId for {0}", contentManifestUuid));
                return;
            }
            DeploymentCacheUtility.DeleteExtractedContentsFromCache(contentManifestUuid);
        }
    }
}
