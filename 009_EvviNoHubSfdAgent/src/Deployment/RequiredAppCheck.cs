/*
 * Runs the periodic required-app check. It first prunes old files from the archive folder at most
 * once a day. It then throttles itself against the time of its last run and queues install/detect
 * operations for the system store and for the targeted user's store. GetApps walks one state store
 * and archives records that are superseded or unmanaged. It yields the apps that belong to the
 * current detection slot. Whether a record is the latest deployment comes from a per-enumeration
 * dictionary cache, which maps each upgrade code to its newest installed product and version; the
 * answer is written back to the record.
 */
using Microsoft.Win32.TaskScheduler;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Threading.Tasks;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Deployment.AppArchive;
using EvviNo.Hub.SfdAgent.Deployment.Utils;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Extensions;
using EvviNo.Hub.SfdAgent.Security;
using EvviNo.Hub.SfdAgent.Hub;
using EvviNo.Hub.SfdAgent.Tasks;
using EvviNo.Hub.SfdAgent.Utils;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    public class RequiredAppCheck
    {
        private readonly OperationQueue operationQueue;

        private readonly IStateStore stateStore;

        private readonly Settings settings;

        private readonly Sids sids;

        private readonly FeatureFlags featureFlags;

        private readonly IDetectionSlotHelper detectionSlotHelper;

        private readonly ISys sys;

        private readonly ISfdFlags sfdFlags;

        /// <summary>
        /// Cache keyed by upgrade code, holding the product code and version string of the newest
        /// installed deployment. GetApps sets it to null at the start of each enumeration.
        /// IsLatestDeployment rebuilds it when it is null or empty.
        /// </summary>
        private Dictionary<Guid, (Guid, string)> appLatestDeployedVersion;

        private readonly HubUtility hubUtility;

        private readonly IAppDataFolder appDataFolder;

        public RequiredAppCheck(OperationQueue operationQueue, IStateStore stateStore, Settings settings, Sids sids, FeatureFlags featureFlags, ISfdFlags sfdFlags, IDetectionSlotHelper detectionSlotHelper, ISys sys, HubUtility hubUtility, IAppDataFolder appDataFolder)
        {
            if (operationQueue == null)
            {
                throw new ArgumentNullException("operationQueue");
            }
            if (stateStore == null)
            {
                throw new ArgumentNullException("stateStore");
            }
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }
            if (sids == null)
            {
                throw new ArgumentNullException("sids");
            }
            if (featureFlags == null)
            {
                throw new ArgumentNullException("featureFlags");
            }
            if (sfdFlags == null)
            {
                throw new ArgumentNullException("sfdFlags");
            }
            if (detectionSlotHelper == null)
            {
                throw new ArgumentNullException("detectionSlotHelper");
            }
            if (sys == null)
            {
                throw new ArgumentNullException("sys");
            }
            this.operationQueue = operationQueue;
            this.stateStore = stateStore;
            this.settings = settings;
            this.sids = sids;
            this.featureFlags = featureFlags;
            this.sfdFlags = sfdFlags;
            this.detectionSlotHelper = detectionSlotHelper;
            this.sys = sys;
            appLatestDeployedVersion = null;
            this.hubUtility = hubUtility ?? throw new ArgumentNullException("hubUtility");
            this.appDataFolder = appDataFolder;
        }

        public async Task<bool> RunAsync()
        {
            bool createAppOperationsResult = false;
            Logger.TraceSource.Information("RequiredAppCheckTask.RunAsync Entry");
            // Run Archive Cleanup
            bool runArchiveCleanup = true;
            // The 24-hour gate uses the stored cleanup timestamp. If the flag cannot be read,
            // runArchiveCleanup stays true and cleanup runs.
            if (sfdFlags.GetFlag("ArchiveCleanupLastRun", out DateTime archiveLastDateTime))
            {
                // archiveLastDateTime is in UTC
                TimeSpan sinceLastRun = DateTime.UtcNow - archiveLastDateTime;
                runArchiveCleanup = sinceLastRun.TotalHours >= 24;
            }
            if (runArchiveCleanup)
            {
                try
                {
                    string archiveFolder = appDataFolder.GetPath(Common.SfdConstants.Folder.Archive);
                    if (Directory.Exists(archiveFolder))
                    {
                        string[] files = Directory.GetFiles(archiveFolder);
                        foreach (string file in files)
                        {
                            // Age is measured from the last access time, not the creation time.
                            // For example, a file last read 31 days ago is deleted, and one read
                            // 29 days ago is kept.
                            DateTime lastAccess = File.GetLastAccessTimeUtc(file);
                            TimeSpan fileAge = DateTime.UtcNow - lastAccess;
                            if (fileAge.TotalDays > 30)
                            {
                                File.Delete(file);
                                Logger.TraceSource.Information($"Deleted archived file {file} due to inactivity > 30 days.");
                            }
                        }
                    }
                    // Only reached when the whole sweep succeeds. If an exception is thrown, the
                    // flag is not updated, so cleanup is tried again on the next run instead of
                    // waiting another day.
                    sfdFlags.SetFlag("ArchiveCleanupLastRun", true);
                }
                catch (Exception e)
                {
                    Logger.TraceSource.Error($"Archive cleanup failed: {e}");
                }
            }
            // Both conditions must hold: the flag could not be read, and the out value is still
            // the minimum date. This is treated as the very first run. The timestamp is recorded
            // and no operations are created.
            if (!sfdFlags.GetFlag("RequiredAppsLastRun", out DateTime lastDateTime) && lastDateTime == DateTime.MinValue.ToUniversalTime())
            {
                Logger.TraceSource.Information("RequiredAppCheck - Ignoring first run.");
                sfdFlags.SetFlag("RequiredAppsLastRun", true);
                return true;
            }
            bool isFirstRun = IsFirstRunAfterSystemStart(lastDateTime);
            TimeSpan diff = DateTime.UtcNow - lastDateTime;
            // 570 seconds is 9.5 minutes. For example, a last run at 10:00 with now at 10:05 gives
            // 300 s, so the run is skipped. A restart in between overrides the throttle, because
            // isFirstRun is then true.
            if (!isFirstRun && diff < TimeSpan.FromSeconds(570.0))
            {
                Logger.TraceSource.Information($"RequiredAppCheck - Run too soon. Last run: {lastDateTime:u}, diff: {diff}");
                return true;
            }
            Logger.TraceSource.Information($"RequiredAppCheck - Last run: {lastDateTime:u}, diff: {diff} run on system start up: {isFirstRun}");
            // The result stays true when no detection slot is due. In that case no operations are
            // created, but the run still counts as successful.
            createAppOperationsResult = true;
            string accountId = null;
            int detectionSlot = 0;
            // On the first run after boot the short-circuit skips RetrieveNextDetectionSlot, so
            // detectionSlot stays 0. GetApps treats slot 0 as a request for installed required
            // apps as well as apps assigned to slot 0.
            if (isFirstRun || detectionSlotHelper.RetrieveNextDetectionSlot(out detectionSlot))
            {
                if (!settings.GetValue("AccountID", out accountId))
                {
                    accountId = string.Empty;
                    Logger.TraceSource.Information("MDM Account Id value not found.");
                }
                // The system store, passed as a null sid, is processed first. If it fails, the
                // targeted user's store is not processed at all in this run.
                if (!await CreateAppOperationsAsync(accountId, null, detectionSlot).SuppressContextFlow())
                {
                    createAppOperationsResult = false;
                }
                else
                {
                    if (sids.GetTargetedUserSid(out string targetedUserSid))
                    {
                        if (!await CreateAppOperationsAsync(accountId, targetedUserSid, detectionSlot).SuppressContextFlow())
                        {
                            createAppOperationsResult = false;
                        }
                    }
                    else
                    {
                        Logger.TraceSource.Warning("TargetedUserSID value not found.");
                    }
                    // The slot only advances after a successful, non-boot run. A failed run
                    // retries the same slot next time. A boot run used slot 0 and does not consume
                    // the scheduled slot.
                    if (!isFirstRun && createAppOperationsResult)
                    {
                        detectionSlotHelper.UpdateNextDetectionSlot();
                    }
                }
                accountId = null;
            }
            try
            {
                if (settings.GetValue("RequiredAppsIntervalOverride", out uint requiredAppsIntervalOverride))
                {
                    Logger.TraceSource.Information($"Required apps task interval is overridden to {requiredAppsIntervalOverride} minutes");
                    Microsoft.Win32.TaskScheduler.Task requiredAppsTask = TaskService.Instance.GetTask(Common.SfdConstants.Tasks.RequiredAppsCheckPath);
                    using (requiredAppsTask)
                    {
                        // Converts the override from minutes to milliseconds. For example, 15
                        // minutes becomes 15 * 60 * 1000 = 900000.
                        requiredAppsTask.Schedule((int)requiredAppsIntervalOverride * 60 * 1000);
                        Logger.TraceSource.Information($"Scheduled this task after {requiredAppsIntervalOverride} minutes");
                    }
                }
                // Operations that were suspended while waiting for a user session are given
                // another chance by running the deployment queue task from here.
                if (operationQueue.HasSuspendedOperation(PendingState.UserSession))
                {
                    await operationQueue.RunDeploymentQueueTaskAsync(false).ConfigureAwait(continueOnCapturedContext: false);
                }
            }
            catch (Exception e2)
            {
                Logger.TraceSource.Error($"Unable to schedule deployment queue task, err {e2}");
                // Returning here skips updating RequiredAppsLastRun. The next invocation is
                // therefore not throttled by the 570-second window.
                return false;
            }
            // The last-run timestamp is written even when operation creation failed. A failed run
            // is therefore still throttled for the next 570 seconds.
            sfdFlags.SetFlag("RequiredAppsLastRun", true);
            Logger.TraceSource.Information($"RequiredAppCheckTask.RunAsync Exit. CreateAppOperations: {createAppOperationsResult}");
            return createAppOperationsResult;
        }

        /// <summary>
        /// Returns true as soon as any record in the Queue store has a ManifestId equal to appId.
        /// If the store cannot be opened, it returns false, which GetApps treats the same as "not
        /// queued".
        /// </summary>
        public bool IsAppInOperationQueue(Guid appId)
        {
            if (!stateStore.OpenStore("Queue", true, false, out var queueStore))
            {
                Logger.TraceSource.Warning($"Failed to open Queue state store record for app {appId}");
                return false;
            }
            using (queueStore)
            {
                // Each queue record is wrapped in an OperationContext that is disposed after its
                // ManifestId is compared, including when the method returns early from inside the
                // loop.
                foreach (OperationContext operationContext in from r in queueStore
                                                              select new OperationContext(r))
                {
                    using (operationContext)
                    {
                        if (operationContext.ManifestId == appId)
                        {
                            Logger.TraceSource.Information($"Found matching appId {appId} in operation queue.");
                            return true;
                        }
                    }
                }
            }
            Logger.TraceSource.Information($"Do not found appId {appId} in operation queue, which is as expected");
            return false;
        }

        /// <summary>
        /// A lazy iterator. Nothing, including the cache reset and the archiving side effects,
        /// happens until enumeration starts. CreateAppOperationsAsync materializes it with ToList
        /// before it creates any operation.
        /// </summary>
        public IEnumerable<(Guid appId, bool isInstalled, uint installCount)> GetApps(string sid, int executingDetectionSlot)
        {
            Logger.TraceSource.Information($"{nameof(sid)} : {sid} : {executingDetectionSlot}");
            // A null or whitespace sid selects the system store. Any other value is used directly
            // as the store name.
            string storeName = (string.IsNullOrWhiteSpace(sid) ? Sids.GetSystemSid() : sid);
            Logger.TraceSource.Information("Opening State Store: " + storeName);
            // Clearing the cache forces IsLatestDeployment to rebuild it from this store's
            // records. Without this, the upgrade-code results from a previously enumerated store
            // would be reused.
            appLatestDeployedVersion = null;
            bool runDetectionJobsEnabled = featureFlags.IsRunDetectionJobsEnabled;
            Logger.TraceSource.Information("Running detection jobs is " + (runDetectionJobsEnabled ? string.Empty : "not ") + "enabled.");
            if (!stateStore.OpenStore(storeName, false, true, out var uiStore))
            {
                Logger.TraceSource.Warning("State Store '" + storeName + "' doesn't exist.");
                Logger.TraceSource.Information("End of Enumeration!");
                yield break;
            }
            using (uiStore)
            {
                foreach (IStateRecord item in uiStore)
                {
                    using (item)
                    {
                        // The record name must parse as the app's GUID. Records that do not parse
                        // are logged and skipped rather than ending the enumeration.
                        if (!item.Name.FromString(out Guid appId))
                        {
                            Logger.TraceSource.Error("Invalid appId " + item.Name);
                            continue;
                        }
                        if (!item.GetValue("InstallCount", out uint installCount))
                        {
                            Logger.TraceSource.Warning($"Failed to read InstallCount for app {appId}");
                            continue;
                        }
                        if (!item.GetValue("IsInstalled", out bool isInstalled))
                        {
                            Logger.TraceSource.Warning($"Failed to read IsInstalled for app {appId}");
                            continue;
                        }
                        // Records whose latest-deployment state cannot be worked out, for example
                        // because their upgrade code is missing from the cache, are skipped. They
                        // are neither archived nor yielded.
                        if (!IsLatestDeployment(uiStore, appId, item, out bool isLatestDeployment))
                        {
                            Logger.TraceSource.Warning($"Failed to read IsLatestDeployment for app {appId}");
                            continue;
                        }
                        if (!isLatestDeployment)
                        {
                            Logger.TraceSource.Information($"{appId} is not the latest deployment for upgrade code. Archiving records.");
                            // A superseded version still referenced by a queued operation is left
                            // in place. Archiving is retried on a later enumeration, once the
                            // operation has left the queue.
                            if (IsAppInOperationQueue(appId))
                            {
                                Logger.TraceSource.Information($"Abort archiving records since {appId} is in operation queue.");
                            }
                            else
                            {
                                stateStore.ArchiveAppVersion(appId.AsString(), hubUtility);
                            }
                            continue;
                        }
                        // Unmanaged apps are archived and never yielded. The continue runs whether
                        // or not the archive call succeeds.
                        if (item.GetValue("Unmanaged", out bool isUnmanaged) && isUnmanaged)
                        {
                            if (stateStore.ArchiveAppVersion(appId.AsString(), hubUtility))
                            {
                                Logger.TraceSource.Information($"Archived application due to {"Unmanaged"} flag {appId}");
                            }
                            continue;
                        }
                        if (item.GetValue("IsPatch", out bool isPatch) && isPatch)
                        {
                            Logger.TraceSource.Information($"Skipping patch {appId} for required app check.");
                            continue;
                        }
                        // Records without a stored slot get one generated and persisted through
                        // the helper. If generation fails, the app is skipped for this run.
                        if (!item.GetValue("DetectionSlot", out int detectionSlot))
                        {
                            Logger.TraceSource.Information($"Failed to read DetectionSlot for app {appId}");
                            if (!detectionSlotHelper.GenerateAppDetectionSlot(storeName, appId, out detectionSlot))
                            {
                                Logger.TraceSource.Error($"Failed to add DetectionSlot for app {appId}");
                                continue;
                            }
                        }
                        // An app is yielded in two cases. The first is when detection jobs are
                        // enabled and its slot matches the executing slot. The second is when the
                        // executing slot is 0, the app is installed, and its install count marks
                        // it as required. For example, with the feature disabled and slot 3
                        // executing, nothing is yielded.
                        if ((runDetectionJobsEnabled && executingDetectionSlot == detectionSlot) || (executingDetectionSlot == 0 && isInstalled && InstallCountFlags.IsRequired(installCount)))
                        {
                            Logger.TraceSource.Information($"Found an app {appId} for detection slot {detectionSlot} with Feature.RunDetectionJobs as {runDetectionJobsEnabled}.");
                            yield return (appId, isInstalled, installCount);
                        }
                    }
                }
            }
            Logger.TraceSource.Information("End of Enumeration!");
        }

        /// <summary>
        /// Queues an Install operation flagged as RequiredAppCheckTask for each app GetApps
        /// returns. It returns false on an invalid sid or on the first creation failure that is not
        /// a duplicate. The remaining apps are not attempted in that case.
        /// </summary>
        private async Task<bool> CreateAppOperationsAsync(string mdmAccountId, string targetUserSid, int executingDetectionSlot)
        {
            SecurityIdentifier securityIdentifier = null;
            Logger.TraceSource.Information($"Creating operation for: accountId: {mdmAccountId}, sid: {targetUserSid}, slot: {executingDetectionSlot}");
            try
            {
                // An empty or null sid means the system store. A non-empty sid must convert to a
                // SecurityIdentifier, otherwise the whole pass fails.
                if (!string.IsNullOrEmpty(targetUserSid) && !Sids.GetSid(targetUserSid, out securityIdentifier))
                {
                    Logger.TraceSource.Error("ConvertStringSidToSid('" + targetUserSid + "') failed.");
                    return false;
                }
                List<(Guid appId, bool isInstalled, uint installCount)> appIds = GetApps(targetUserSid, executingDetectionSlot).ToList();
                int index = 0;
                foreach (var current in appIds)
                {
                    Guid appId = current.appId;
                    index++;
                    // The last app is tracked so CreateOperationAsync can be told which call ends
                    // the batch. For example, with 3 apps only the third gets isLastApp true.
                    bool isLastApp = index == appIds.Count;
                    OperationFlags covFlags = OperationFlags.RequiredAppCheckTask;
                    if (await operationQueue.CreateOperationAsync(appId, targetUserSid, mdmAccountId, OperationType.Install, stateStore, covFlags, isLastApp, false).ConfigureAwait(continueOnCapturedContext: false) == Guid.Empty)
                    {
                        // Guid.Empty with the already-queued flag set means a duplicate, not an
                        // error. The flag is read and reset together, so a stale value cannot
                        // affect the next app.
                        if (operationQueue.GetAndResetAlreadyQueuedFlag())
                        {
                            Logger.TraceSource.Information($"detect task already queued for app {appId}, skipping.");
                            if (isLastApp)
                            {
                                // When the final app was a duplicate, the deployment queue task is
                                // started here.
                                await operationQueue.RunDeploymentQueueTaskAsync(false).ConfigureAwait(continueOnCapturedContext: false);
                            }
                            continue;
                        }
                        Logger.TraceSource.Error($"failed to create detect task for app {appId}.");
                        return false;
                    }
                    Logger.TraceSource.Information($"Successfully created detect task for app {appId}.");
                }
                return true;
            }
            finally
            {
                Logger.TraceSource.Information("Exit");
            }
        }

        /// <summary>
        /// Compares the boot time with the last run time. For example, a boot at 08:00 with a last
        /// run at 07:50 gives true, and a last run at 08:10 gives false. An equal timestamp also
        /// counts as the first run after start.
        /// </summary>
        private bool IsFirstRunAfterSystemStart(DateTime lastRunDatetime)
        {
            return sys.GetBootTime().CompareTo(lastRunDatetime) >= 0;
        }

        /// <summary>
        /// Keeps only the highest version per upgrade code. System.Version compares component by
        /// component, so 1.10.0 replaces 1.2.0. An equal version keeps the product already stored.
        /// </summary>
        private void AddOrUpdateLatestAppDeploymentInDictionary(Dictionary<Guid, (Guid productCode, string version)> latestAppDeployments, Guid upgradeCode, Guid productCode, Version version)
        {
            if (latestAppDeployments.TryGetValue(upgradeCode, out (Guid, string) currentProduct))
            {
                // An unparseable stored version is treated as 0.0, so any valid incoming version
                // replaces it.
                if (!Version.TryParse(currentProduct.Item2, out var currentVersion))
                {
                    Logger.TraceSource.Error("Failed to parse dictionary stored version from string: " + currentProduct.Item2);
                    currentVersion = new Version();
                }
                if (version > currentVersion)
                {
                    latestAppDeployments[upgradeCode] = (productCode, version.ToString());
                }
            }
            else
            {
                latestAppDeployments.Add(upgradeCode, (productCode, version.ToString()));
            }
        }

        /// <summary>
        /// Reads the UpgradeCode and Version strings from a manifest record and parses them. On any
        /// failure it returns false. In that case the out value may be partly filled and must not
        /// be used.
        /// </summary>
        private bool GetUpgradeCodeAndVersionFromManifestRecord(IStateRecord manifestRecord, out (Guid upgradeCode, Version version) value)
        {
            value = default((Guid, Version));
            if (!manifestRecord.GetValue("UpgradeCode", out string upgradeCodeString))
            {
                Logger.TraceSource.Error("Failed to read upgrade code for app: " + manifestRecord.Name);
                return false;
            }
            if (!Guid.TryParse(upgradeCodeString, out value.upgradeCode))
            {
                Logger.TraceSource.Error("Failed to parse upgrade code from string: " + upgradeCodeString);
                return false;
            }
            if (!manifestRecord.GetValue("Version", out string versionString))
            {
                Logger.TraceSource.Error("Failed to read version for app: " + manifestRecord.Name);
                return false;
            }
            if (!Version.TryParse(versionString, out value.version))
            {
                Logger.TraceSource.Error("Failed to parse registry stored version from string: " + versionString);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Scans every child record of the given app store. Each record name is taken as a product
        /// code. Only records reported as installed with a reference count of one contribute. Their
        /// manifests supply the upgrade code and version that feed
        /// AddOrUpdateLatestAppDeploymentInDictionary. Records that fail any step are logged and
        /// left out, so their upgrade codes may be missing from the result.
        /// </summary>
        public Dictionary<Guid, (Guid productCode, string version)> BuildAppLatestDeploymentDictionary(IStateRecord stateStoreRecord, IStateRecord manifestStoreRecord)
        {
            Logger.TraceSource.Information("Building Application Latest Deployment Dictionary.");
            Dictionary<Guid, (Guid productCode, string version)> latestAppDeployments = new Dictionary<Guid, (Guid productCode, string version)>();
            foreach (IStateRecord item in stateStoreRecord)
            {
                using (item)
                {
                    if (!Guid.TryParse(item.Name, out Guid productCode))
                    {
                        Logger.TraceSource.Error("Failed to parse product code from state record name: " + item.Name);
                    }
                    else if (!item.IsRecordInstalledAndRefCountOne())
                    {
                        Logger.TraceSource.Error("Record is not marked installed and ref count 1 - Skipping state record: " + item.Name);
                    }
                    else if (!manifestStoreRecord.GetRecord(item.Name, true, out IStateRecord manifestRecord))
                    {
                        Logger.TraceSource.Error("Failed to get App Manifest for " + item.Name + ".");
                    }
                    else
                    {
                        using (manifestRecord)
                        {
                            if (!GetUpgradeCodeAndVersionFromManifestRecord(manifestRecord, out (Guid, Version) value))
                            {
                                Logger.TraceSource.Error("Failed to read upgrade code or version from App Manifest: " + item.Name + ".");
                            }
                            else
                            {
                                AddOrUpdateLatestAppDeploymentInDictionary(latestAppDeployments, value.Item1, productCode, value.Item2);
                            }
                        }
                    }
                }
            }
            return latestAppDeployments;
        }

        /// <summary>
        /// Returns false only when the answer cannot be determined. Otherwise isLatestDeployment
        /// tells whether appId is the product the cache holds for its upgrade code. A value already
        /// stored on the record is trusted without checking the manifests.
        /// </summary>
        private bool IsLatestDeployment(IStateRecord stateStoreRecord, Guid appId, IStateRecord appStateRecord, out bool isLatestDeployment)
        {
            if (appStateRecord.GetValue("IsLatestDeployedVersion", out isLatestDeployment))
            {
                return true;
            }
            if (!stateStore.OpenStore("AppManifests", true, false, out var manifestStore))
            {
                Logger.TraceSource.Error("Failed to open AppManifests state store record.");
                return false;
            }
            using (manifestStore)
            {
                if (!manifestStore.GetRecord(appId.AsString(), true, out var appManifestRecord))
                {
                    Logger.TraceSource.Error($"Failed to open AppManifest: {appId}.");
                    return false;
                }
                using (appManifestRecord)
                {
                    if (!appManifestRecord.GetValue("UpgradeCode", out string upgradeCodeString))
                    {
                        Logger.TraceSource.Error($"Failed to get AppManifest - {appId} - upgrade code value.");
                        return false;
                    }
                    if (!Guid.TryParse(upgradeCodeString, out var upgradeCode))
                    {
                        Logger.TraceSource.Error("Failed to parse upgrade code from string: " + upgradeCodeString);
                        return false;
                    }
                    // The dictionary is built at most once per enumeration, on the first record
                    // that needs it. An empty result is rebuilt on each later call.
                    if (appLatestDeployedVersion == null || appLatestDeployedVersion.Count == 0)
                    {
                        appLatestDeployedVersion = BuildAppLatestDeploymentDictionary(stateStoreRecord, manifestStore);
                    }
                    if (!appLatestDeployedVersion.TryGetValue(upgradeCode, out (Guid, string) productVersion))
                    {
                        Logger.TraceSource.Error("Upgrade code - " + upgradeCodeString + " - not found in latest deployment dictionary.");
                        return false;
                    }
                    // For example, if the cache maps upgrade code U to product P2 at 2.0, then an
                    // app P1 with upgrade code U gets false and is archived by GetApps.
                    isLatestDeployment = appId.Equals(productVersion.Item1);
                    // The computed result is persisted, so later enumerations take the early
                    // return at the top of this method.
                    UpdateAppStateRecordIsLatestDeployedVersion(stateStoreRecord, appId, appStateRecord, isLatestDeployment);
                    return true;
                }
            }
        }

        /// <summary>
        /// Writes IsLatestDeployedVersion only when it is missing or different. A read-only record
        /// is reopened writable by name through the parent store. Otherwise the value is set
        /// directly on the record.
        /// </summary>
        private void UpdateAppStateRecordIsLatestDeployedVersion(IStateRecord stateStoreRecord, Guid appId, IStateRecord appStateRecord, bool isLatestDeployment)
        {
            if ((!appStateRecord.GetValue("IsLatestDeployedVersion", out bool exstingValue) || exstingValue != isLatestDeployment) && appStateRecord.IsReadOnly)
            {
                if (!stateStoreRecord.GetRecord(appId.AsString(), false, out IStateRecord writableAppStateRecord))
                {
                    Logger.TraceSource.Error($"Failed to read writable app state record for application: {appId}.");
                    return;
                }
                using (writableAppStateRecord)
                {
                    if (!writableAppStateRecord.SetValue("IsLatestDeployedVersion", isLatestDeployment))
                    {
                        Logger.TraceSource.Error($"Failed to write IsLatestDeployedVersion: {isLatestDeployment} for application: {appId}.");
                    }
                    return;
                }
            }
            // Reached only when the record is writable, or when it is read-only but already holds
            // the same value. In the second case the condition is false and nothing is written.
            if ((!appStateRecord.GetValue("IsLatestDeployedVersion", out exstingValue) || exstingValue != isLatestDeployment) && !appStateRecord.SetValue("IsLatestDeployedVersion", isLatestDeployment))
            {
                Logger.TraceSource.Error($"Failed to write IsLatestDeployedVersion: {isLatestDeployment} for application: {appId}.");
            }
        }
    }
}
