/*
 * Exposes the deployment agent's command-style entry points, most of which return an exit code of
 * 0 on success and 1 on failure and echo their outcome to the console. Install, uninstall and
 * detect requests all go through CreateOperationAsync, which resolves the target user with
 * GetUserSid and queues one operation per manifest id; RunDeploymentManagerAsync and
 * ProcessQueueAsync then drain that queue through the operation processor. Before queuing
 * removals, UninstallAsync uses PartitionRetentionApps and ShouldRetain to split out apps that are
 * only archived in the state store. Other methods read app and store records for display, change
 * reboot and feature state, or start the hub client to push registry app data into the AppsV2
 * cache or delete archived entries, then write migration flags under HubConfigurations.
 * DeleteLocURIs scrubs tracked registry values whose data begins with the deployment URI prefixes.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Deployment.AppArchive;
using EvviNo.Hub.SfdAgent.Deployment.Utils;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Hub;
using EvviNo.Hub.SfdAgent.Security;
using EvviNo.Hub.SfdAgent.LORDADEX;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.Client;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    /// Utilities to manage application deployment management functionality
    /// </summary>
    public class DeploymentUtils : IDeploymentUtils
    {
        /// <summary>
        /// A single-space sentinel, not an empty string: GetUserSid treats exactly this value as a
        /// request for the current process SID, while null or empty input yields no SID at all.
        /// </summary>
        public const string NoUser = " ";

        /// <summary>
        /// Root of the tracked registry data; DeleteLocURIs appends the account ID, then each
        /// enrollment-type subkey name followed by "default".
        /// </summary>
        const string ERMBasePath = @"SOFTWARE\Microsoft\EnterpriseResourceManager\Tracked";
        /// <summary>
        /// Prefix matched case-insensitively against value data under the "device" enrollment
        /// subkey.
        /// </summary>
        const string ERMDeviceAppUriBase = "./device/Vendor/EvteTo/AppDeployment/";
        /// <summary>
        /// Prefix matched case-insensitively under every enrollment subkey whose name is not
        /// "device".
        /// </summary>
        const string ERMUserAppUriBase = "./user/Vendor/EvteTo/AppDeployment/";

        private readonly ILogger<DeploymentUtils> logger;
        private readonly OperationQueueProcessor operationQueueProcessor;
        private readonly WS1NotificationCenter wS1NotificationCenter;
        private readonly OperationQueue operationQueue;
        private readonly RequiredAppCheck requiredAppCheck;
        private readonly FeatureFlags featureFlags;
        private readonly DataCache dataCache;
        private readonly Uninstall uninstall;
        /// <summary>
        /// Shared by uninstall archiving, the store queries, policy lookups in ShouldRetain, and is
        /// handed to the operation queue when operations are created.
        /// </summary>
        private readonly IStateStore stateStore;
        private readonly Reboot reboot;
        /// <summary>
        /// Supplies app records read from the registry for the Get* helpers and for the AppsV2
        /// refresh.
        /// </summary>
        private readonly ILanvaRenMdmApi lanvaRenMDMApi;
        private readonly IAppDataFolder appDataFolder;
        private readonly IWindowsIdentity windowsIdentity;
        private readonly StateUtils stateUtils;
        /// <summary>
        /// Starts hub connections for the cache refresh and deletion commands and applies decoded
        /// client settings.
        /// </summary>
        private readonly SfdHubClient sfdHubClient;
        private readonly HubUtility hubUtility;
        /// <summary>
        /// Used only by ShouldRetain to decide whether a manifest is a patch.
        /// </summary>
        private readonly IDeploymentObjectCache deploymentObjectCache;

        public DeploymentUtils(
            ILogger<DeploymentUtils> logger,
            OperationQueueProcessor operationQueueProcessor,
            WS1NotificationCenter wS1NotificationCenter,
            OperationQueue operationQueue,
            RequiredAppCheck requiredAppCheck,
            FeatureFlags featureFlags,
            DataCache dataCache,
            Uninstall uninstall,
            IStateStore stateStore,
            Reboot reboot,
            ILanvaRenMdmApi lanvaRenMDMApi,
            IAppDataFolder appDataFolder,
            IWindowsIdentity windowsIdentity,
            StateUtils stateUtils,
            SfdHubClient sfdHubClient,
            HubUtility hubUtility,
            IDeploymentObjectCache deploymentObjectCache)
        {
            // Dependencies are stored as given; none is checked here, so a missing one surfaces
            // only when a method that uses it runs.
            this.logger = logger;
            this.operationQueueProcessor = operationQueueProcessor;
            this.wS1NotificationCenter = wS1NotificationCenter;
            this.operationQueue = operationQueue;
            this.requiredAppCheck = requiredAppCheck;
            this.featureFlags = featureFlags;
            this.dataCache = dataCache;
            this.uninstall = uninstall;
            this.stateStore = stateStore;
            this.reboot = reboot;
            this.lanvaRenMDMApi = lanvaRenMDMApi;
            this.appDataFolder = appDataFolder;
            this.windowsIdentity = windowsIdentity;
            this.stateUtils = stateUtils;
            this.sfdHubClient = sfdHubClient;
            this.hubUtility = hubUtility;
            this.deploymentObjectCache = deploymentObjectCache;
        }

        /// <summary>
        /// For unit testing purposes only, use this only on unit tests.
        /// </summary>
        public IAppDataFolder AppDataFolder => appDataFolder;

        /// <summary>
        /// Processes any queued  app deployments and waits until they are complete.
        /// </summary>
        /// <returns>Returns 0 on success or 1 on failure.</returns>
        public async Task<int> RunDeploymentManagerAsync()
        {
            // A new sink is made for each run so operation events from this run are reported
            // through the notification center.
            DeploymentEventSink sink = new DeploymentEventSink(wS1NotificationCenter);
            // The true argument is the only difference from ProcessQueueAsync, which passes false;
            // CancellationToken.None means the run cannot be cancelled from here, and a false
            // result becomes exit code 1.
            bool result = await operationQueueProcessor.RunAsync(sink, CancellationToken.None, true).SuppressContextFlow();
            if (!result)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Creates an install operation.
        /// </summary>
        /// <param name="immediate">
        /// Queues the operation to be processed immediately
        /// when true, otherwise the operation is processed after
        /// the retry delay has expired.
        /// </param>
        /// <param name="wait">
        /// Creates the operation as a waitable operation.
        /// </param>
        /// <returns></returns>
        public Task<int> InstallAsync(string userSid, OperationFlags flags, string mdmAccountId, bool immediate, bool wait, IEnumerable<Guid> manifestIds)
        {
            // Every id in manifestIds is queued; unlike UninstallAsync there is no retention split
            // first.
            return CreateOperationAsync(userSid, OperationType.Install, flags, mdmAccountId, immediate, wait, manifestIds);
        }

        public async Task<int> RollbackInstallAsync(OperationFlags flags, string mdmAccountId, bool immediate, bool wait, AppRollbackSetting rollbackSetting)
        {
            // Rollback does not resolve a user SID or iterate manifest ids here; the queue builds
            // the rollback operations itself from the state store and rollbackSetting, and its
            // code is returned unchanged.
            return await operationQueue.CreateRollbackInstallOperationsAsync(flags, mdmAccountId, stateStore, immediate, wait, rollbackSetting).ConfigureAwait(false);
        }

        public Task<int> UninstallAsync(string userSid, OperationFlags flags, string mdmAccountId, bool immediate, bool wait, IEnumerable<Guid> manifestIds)
        {
            // Example: a patch id A and an id B with no retention policy on a desktop, without
            // ForceRemoval, give retainableApps = [A] and fullyRemovableApps = [B].
            var (retainableApps, fullyRemovableApps) = this.PartitionRetentionApps(flags, manifestIds);

            // Retained apps are archived synchronously, before any operation is queued, and no
            // uninstall operation is created for them.
            foreach (var appId in retainableApps)
            {
                stateStore.ArchiveAppVersion(appId.AsString(), hubUtility);
            }
            // Only fully removable ids reach the queue; if every id was retained the list is
            // empty, no operation is created and the call still returns 0.
            return CreateOperationAsync(userSid, OperationType.Uninstall, flags | OperationFlags.None, mdmAccountId, immediate, wait, fullyRemovableApps);
        }

        public async Task<int> DetectAsync(string userSid, OperationFlags flags, string mdmAccountId, bool immediate, bool wait, IEnumerable<Guid> manifestIds)
        {
            // Same path as install, with the Detect operation type; the awaited result is the exit
            // code.
            return await CreateOperationAsync(userSid, OperationType.Detect, flags, mdmAccountId, immediate, wait, manifestIds).ConfigureAwait(false);
        }

        /// <summary>
        /// Helper for GetApp ADMX call.
        /// </summary>
        /// <param name="appId">Application Id</param>
        /// <param name="userSid">User sid or null for device only.</param>
        /// <returns></returns>
        public int GetApp(string appId, string userSid)
        {
            SecurityIdentifier sid;
            // With no SID given, the current process SID (opened with read access) is substituted;
            // if that lookup fails userSid stays null or empty and is passed on, which the summary
            // describes as device only.
            if (string.IsNullOrEmpty(userSid) && this.windowsIdentity.GetCurrentProcessSid(TokenAccessLevels.Read, out sid))
            {
                userSid = sid.Value;
            }

            // On success the single record is wrapped in a one-element array so the shared printer
            // can serialize it.
            if (lanvaRenMDMApi.GetApp(appId, userSid, out AppDeploymentInfo app))
            {
                this.PrintAppDeploymentInfo("GetApps", userSid, new[] { app });

                return 0;
            }

            // Failure is both logged and written to the console so a command-line caller sees it;
            // the exit code is 1.
            this.logger.LogError("{appIdName}: {appId}, {userSidName}: {userSid}", "appId", appId, "userSid", userSid);
            Console.WriteLine("GetApp result (1) ERROR: [" + appId + "]");

            return 1;
        }

        /// <summary>
        /// Helper for GetApps ADMX call.
        /// </summary>
        /// <param name="userSid"></param>
        /// <returns></returns>
        public int GetApps(string userSid, bool includeHiddenApps)
        {
            // Same current-process SID fallback as GetApp when the caller passes no SID.
            if (string.IsNullOrEmpty(userSid) && this.windowsIdentity.GetCurrentProcessSid(TokenAccessLevels.Read, out SecurityIdentifier sid))
            {
                userSid = sid.Value;
            }

            // includeHiddenApps is forwarded unchanged; on success the whole array is printed.
            if (lanvaRenMDMApi.GetApps(userSid, includeHiddenApps, out AppDeploymentInfo[] apps))
            {
                this.PrintAppDeploymentInfo("GetApps", userSid, apps);

                return 0;
            }

            this.logger.LogError("{userSidName}: {userSid} | GetApps failed.", "userSid", userSid);
            Console.WriteLine("GetApps result (1) ERROR: [" + userSid + "]");

            return 1;
        }

        public int GetArchivedApp(string appId, string userSid)
        {
            SecurityIdentifier sid;
            // Same SID fallback as GetApp; the lookup differs only in reading the archived record
            // set.
            if (string.IsNullOrEmpty(userSid) && this.windowsIdentity.GetCurrentProcessSid(TokenAccessLevels.Read, out sid))
            {
                userSid = sid.Value;
            }

            // The "GetArchivedApp" label is what appears in the log and console output for this
            // query.
            if (lanvaRenMDMApi.GetArchivedApp(appId, userSid, out AppDeploymentInfo app))
            {
                this.PrintAppDeploymentInfo("GetArchivedApp", userSid, new[] { app });

                return 0;
            }

            this.logger.LogError("{appIdName}: {appId}, {userSidName}: {userSid}", "appId", appId, "userSid", userSid);
            Console.WriteLine("GetArchivedApp result (1) ERROR: [" + appId + "]");

            return 1;
        }

        public int GetArchivedApps(string userSid, bool includeHiddenApps)
        {
            // Same SID fallback as GetApps, applied before reading archived records.
            if (string.IsNullOrEmpty(userSid) && this.windowsIdentity.GetCurrentProcessSid(TokenAccessLevels.Read, out SecurityIdentifier sid))
            {
                userSid = sid.Value;
            }

            // On success every returned archived record is printed under the "GetArchivedApps"
            // label.
            if (lanvaRenMDMApi.GetArchivedApps(userSid, includeHiddenApps, out AppDeploymentInfo[] apps))
            {
                this.PrintAppDeploymentInfo("GetArchivedApps", userSid, apps);

                return 0;
            }

            this.logger.LogError("{userSidName}: {userSid} | GetApps failed.", "userSid", userSid);
            Console.WriteLine("GetArchivedApps result (1) ERROR: [" + userSid + "]");

            return 1;
        }

        /// <summary>
        /// Helper for UpdateAppReboot ADMX call.
        /// </summary>
        /// <param name="rebootType">add / cancel / complete</param>
        /// <param name="appId"></param>
        /// <param name="userSid"></param>
        /// <param name="deadlineHours"></param>
        /// <param name="installStatus"></param>
        /// <returns></returns>
        public int UpdateAppReboot(string rebootType, Guid appId, string appName, string userSid, int timeout, int deadlineHours, uint installStatus)
        {
            try
            {
                // The SID defaults to System; a non-empty userSid (including the single-space
                // sentinel) is resolved by GetUserSid, whose return value is not checked, so
                // sid?.Value below keeps a null SID from throwing.
                SecurityIdentifier sid = Sids.System;
                if (!string.IsNullOrEmpty(userSid))
                {
                    this.GetUserSid(userSid, out sid);
                }

                // The app name is looked up only when the caller did not supply one; the store
                // handle returned alongside it is disposed at once because only the name is
                // needed.
                if (string.IsNullOrEmpty(appName))
                {
                    if (!stateUtils.GetDeploymentRecord(sid?.Value, appId, true, false, out appName, out var appStore))
                    {
                        Console.WriteLine("GetDeploymentRecord failed.");
                        return 1;
                    }

                    appStore.Dispose();
                }

                // rebootType is compared ordinally and case-sensitively, so "Add" falls through to
                // the unknown branch and returns 1.
                if (string.Equals(rebootType, "add"))
                {
                    // uint.MaxValue marks "no status given" and is replaced by each action's
                    // default: add uses Reboot | PerformReboot, cancel uses Deferred, complete
                    // uses Reboot.
                    if (installStatus == uint.MaxValue)
                    {
                        installStatus = (uint)(ExecutionStatus.Reboot | ExecutionStatus.PerformReboot);
                    }

                    // The deadline is in UTC; for example deadlineHours = 24 sets it one day after
                    // now, and a negative value puts it in the past.
                    var deadline = DateTime.UtcNow.AddHours(deadlineHours);

                    // The reboot request carries the app id, resolved name and status, with no
                    // extra reboot flags and the caller's timeout.
                    reboot.AppRequireReboot((appId, appName, installStatus), RebootFlags.None, timeout, deadline);

                    return 0;
                }
                else if (string.Equals(rebootType, "cancel"))
                {
                    if (installStatus == uint.MaxValue)
                    {
                        installStatus = (uint)ExecutionStatus.Deferred;
                    }

                    // Cancellation passes 0 as its second argument rather than the caller's
                    // timeout.
                    reboot.CancelAppReboot((appId, appName, installStatus), 0);

                    return 0;
                }
                else if (string.Equals(rebootType, "complete"))
                {
                    if (installStatus == uint.MaxValue)
                    {
                        installStatus = (uint)ExecutionStatus.Reboot;
                    }

                    // Completion only records that the app was installed on reboot; no deadline or
                    // timeout applies.
                    reboot.AppInstalledOnReboot((appId, appName, installStatus));

                    return 0;
                }
                else
                {
                    Console.WriteLine("Unknown rebootParam:  " + rebootType);
                    return 1;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from SID resolution or the record lookup, is logged
                // as critical and turned into exit code 1.
                logger.LogCritical(ex, "");
                return 1;
            }
        }

        public int DeleteLocURIs()
        {
            try
            {
                // The key is opened read-only; if it is missing, rk32 is null and the
                // null-conditional chain leaves accountId null, which leads to the informational
                // message below.
                using (RegistryKey rk32 = Registry.LocalMachine.OpenSubKey(@"Software\LanvaRenMDM\AppDeploymentAgent\Common\{00000000-0000-0000-0000-000000000000}\", false))
                {
                    string accountId = rk32?.GetValue("AccountID")?.ToString();

                    if (!string.IsNullOrEmpty(accountId))
                    {
                        string accountSubKey = ERMBasePath + @"\" + accountId;

                        // Opened writable because values are deleted beneath it; if the account
                        // key does not exist nothing is scanned.
                        using (RegistryKey accountKey = Registry.LocalMachine.OpenSubKey(accountSubKey, true))
                        {
                            if (accountKey != null)
                            {
                                // Each subkey name is treated as an enrollment type, and its
                                // "default" child holds the values to scan.
                                string[] enrollTypeKeys = accountKey.GetSubKeyNames();

                                foreach (string typeKey in enrollTypeKeys)
                                {
                                    string accountSubKeyStack = typeKey + @"\default";
                                    // Each enrollment subkey has its own try so a failure on one
                                    // does not stop the others.
                                    try
                                    {
                                        using (var defaultKey = accountKey.OpenSubKey(accountSubKeyStack, true))
                                        {
                                            if (defaultKey != null)
                                            {
                                                // "device" is matched case-insensitively; any other
                                                // subkey name is scanned with the user prefix.
                                                if (string.Compare(typeKey, "device", StringComparison.OrdinalIgnoreCase) == 0)
                                                {
                                                    DeleteLocURIsInternal(defaultKey, ERMDeviceAppUriBase);
                                                }
                                                else
                                                {
                                                    DeleteLocURIsInternal(defaultKey, ERMUserAppUriBase);
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        logger.LogWarning("Error removing legacy LocURIs in " + accountSubKeyStack + ": " + Filter(e.Message));
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        logger.LogInformation("AccountId value not found while removing legacy locURIs.");
                    }
                }
            }
            catch (Exception e)
            {
                // The outer catch only logs; every path of this method returns 0, so callers
                // cannot detect a failed cleanup from the result.
                logger.LogWarning("Error removing legacy LocURIs: " + Filter(e.Message));
            }

            return 0;
        }

        /// <summary>
        /// Resolves a SID: the single-space sentinel gives the current process SID, null or empty
        /// gives a null SID and false, and any other value gives a SID only if that user is logged
        /// on; true means a SID was produced.
        /// </summary>
        public bool GetUserSid(string userSid, out SecurityIdentifier sid)
        {
            if (userSid == NoUser)
            {
                // This call takes no access-level argument, unlike the Get* helpers that ask for
                // read access.
                if (!windowsIdentity.GetCurrentProcessSid(out sid))
                {
                    logger.LogWarning("GetCurrentProcessSid({userSid}) failed.", userSid);
                    return false;
                }
            }
            else
            {
                if (string.IsNullOrEmpty(userSid))
                {
                    logger.LogInformation("userSid null or empty.");
                    sid = null;
                    return false;
                }
                else if (!windowsIdentity.QueryUserLoggedOn(userSid, out sid))
                {
                    logger.LogWarning("QueryUserLoggedOn({userSid}) failed.", userSid);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Helper for UserAppStatus ADMX call.
        /// </summary>
        /// <returns></returns>
        public int QueryAppStore()
        {
            try
            {
                // Opens the "AppManifests" store; if it cannot be opened the method prints the
                // failure and returns 1 without enumerating.
                if (!stateStore.OpenStore("AppManifests", true, out var apps))
                {
                    logger.LogError("GetAppRecordStore() failed");
                    Console.WriteLine("GetAppRecordStore() failed");
                    return 1;
                }

                Console.WriteLine("Apps: ");

                // query all the app keys.
                using (apps)
                {
                    int count = 0;

                    foreach (var app in apps)
                    {
                        // The subkey name is captured before the record is disposed so it can
                        // still be printed afterwards.
                        string subkeyName = app.Name;
                        string displayName;
                        using (app)
                        {
                            app.GetValue("Name", out displayName);
                        }

                        Console.WriteLine(subkeyName + " - " + displayName);
                        count++;
                    }

                    // The count exists only to print "None" for an empty store.
                    if (count == 0)
                    {
                        Console.WriteLine("None");
                    }
                }

                return 0;
            }
            catch (Exception ex)
            {
                logger.LogCritical(ex, "");
                Console.WriteLine("GetAppRecordStore() failed " + ex.Message);
                return 1;
            }
        }

        public int QueryContentStore()
        {
            try
            {
                // Opens the "ContentManifests" store; only each record's name is listed, no values
                // are read.
                if (!stateStore.OpenStore("ContentManifests", true, out var content))
                {
                    logger.LogError("GetStateStore(CONTENT_MANIFEST_STORE) failed.");
                    Console.WriteLine("GetStateStore(CONTENT_MANIFEST_STORE) failed.");
                    return 1;
                }

                Console.WriteLine("Content: ");
                using (content)
                {
                    int count = 0;

                    foreach (var item in content)
                    {
                        Console.WriteLine(item.Name);
                        count++;
                    }

                    // An empty content store prints "None" and still returns 0.
                    if (count == 0)
                    {
                        Console.WriteLine("None");
                    }
                }

                return 0;
            }
            catch (Exception ex)
            {
                logger.LogCritical(ex, "");
                Console.WriteLine("QueryContentStore failed. " + ex.Message);
                return 1;
            }
        }

        public int Reset(string name)
        {
            // Only "acls" is recognised, compared ordinally and case-sensitively; a false result
            // from the permission reset becomes exit code 1.
            if (string.Equals(name, "acls"))
            {
                Console.WriteLine("Resetting registry ACLs. ");
                return !this.stateStore.SanitizeRegistryPermissions() ? 1 : 0;
            }

            Console.WriteLine("Unknown Reset command: " + name);
            return 1;
        }

        public int SetTracingEnabled(bool enable)
        {
            // Enabling attaches a console listener at Warning level; disabling removes it, and the
            // current listeners are printed either way so the effect is visible; the result is
            // always 0.
            if (enable)
            {
                Logger.TraceSource.AddConsole(SourceLevels.Warning);
            }
            else
            {
                Logger.TraceSource.RemoveConsole();
            }

            Console.WriteLine(string.Join(Environment.NewLine, Logger.TraceSource.ListListeners()));
            Console.WriteLine("Console Tracing turned " + (enable ? "on " : "off "));

            return 0;
        }

        public async Task<int> ProcessQueueAsync()
        {
            DeploymentEventSink sink = new DeploymentEventSink(wS1NotificationCenter);
            // Identical to RunDeploymentManagerAsync except that false is passed to the processor.
            bool result = await operationQueueProcessor.RunAsync(sink, CancellationToken.None, false).SuppressContextFlow();
            if (!result)
            {
                return 1;
            }

            return 0;
        }

        public async Task<int> CheckRequiredAppsAsync()
        {
            // The required-app check's boolean result maps to exit code 0 or 1.
            bool result = await requiredAppCheck.RunAsync().SuppressContextFlow();
            if (!result)
            {
                return 1;
            }

            return 0;
        }

        public int CheckFeatureSfXInstalled()
        {
            // The same flag value goes to both log and console; this never fails and always
            // returns 0.
            logger.LogInformation("IsSfdAgentEnabled: {IsSfxEnabled}", featureFlags.IsSfxEnabled);
            Console.WriteLine(string.Format("IsSfdAgentEnabled: {0}", featureFlags.IsSfxEnabled));

            return 0;
        }

        /// <summary>
        /// Helper for GetCache ADMX call
        /// </summary>
        /// <param name="cacheName">table name/cache name</param>
        /// <param name="cacheEntryId">appId to identify app cache item</param>
        /// <returns></returns>
        public async Task<int> GetCacheAsync(string cacheName, string cacheEntryId)
        {
            try
            {
                logger.LogInformation("GetCacheAsync({0}, {1})", cacheName, cacheEntryId);

                // The cache data is printed exactly as returned; any exception from the lookup is
                // caught below and yields exit code 1.
                string result = await dataCache.GetCacheTableDataAsync(cacheName, cacheEntryId).ConfigureAwait(false);
                Console.WriteLine($"\"{cacheName}\" - Cache table entry for app {cacheEntryId} {Environment.NewLine} {result}");
                return 0;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to get Cache.");
                Console.WriteLine($"\"{cacheName}\" - Get Cache table entry for app {cacheEntryId} - Failed. " + ex.Message);
                return 1;
            }
        }

        /// <summary>
        /// Helper for  NotifyHub ADMX call
        /// </summary>
        /// <param name="dmId"></param>
        /// <param name="userSid"></param>
        /// <returns></returns>
        public async Task<int> NotifyHubAsync(Guid dmId, string userSid)
        {
            // The hub notification result maps to 0 or 1, with a console line for each outcome.
            bool result = await wS1NotificationCenter.NotifyHubAsync(dmId, userSid).SuppressContextFlow();
            if (!result)
            {
                Console.WriteLine("NotifyHub failed.");
                return 1;
            }

            Console.WriteLine("Notified Hub.");

            return 0;
        }

        /// <summary>
        /// Helper for  IsSfxEnabled ADMX call.
        /// </summary>
        /// <returns></returns>
        public int SetSfxEnabled(bool enable, bool registryOnly = false)
        {
            // The flag is persisted first; if that fails the service validation step is skipped,
            // and the value printed afterwards is read back from the flags.
            if (!featureFlags.SetSfxEnabled(enable))
            {
                logger.LogError("SetSfxEnabled({enable}) failed.", enable);
                return 1;
            }

            Console.WriteLine(string.Format("SfdAgentEnabled: {0}", featureFlags.IsSfxEnabled));

            // The async validation is blocked on with GetAwaiter().GetResult(), so the caller's
            // thread waits and any exception propagates unwrapped; SetSfxEnabledAsync is the
            // awaiting counterpart.
            if (!registryOnly)
            {
                //Deleting/Installing service during the disable/enable changes
                uninstall.InstallationValidationAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            }

            return 0;
        }

        /// <summary>
        /// Helper for  IsSfxEnabled ADMX call.
        /// </summary>
        /// <returns></returns>
        public async Task<int> SetSfxEnabledAsync(bool enable, bool registryOnly = false)
        {
            if (!featureFlags.SetSfxEnabled(enable))
            {
                logger.LogError("SetSfxEnabled({enable}) failed.", enable);
                return 1;
            }

            Console.WriteLine(string.Format("SfdAgentEnabled: {0}", featureFlags.IsSfxEnabled));

            // Same sequence as SetSfxEnabled, but the validation is awaited instead of blocked on.
            if (!registryOnly)
            {
                //Deleting/Installing service during the disable/enable changes
                await uninstall.InstallationValidationAsync().ConfigureAwait(false);
            }

            return 0;
        }

        /// <summary>
        /// Applies the HubClient settings received from SfdHubClient.GetSettingsAsync()
        /// given as a base64 encoded string.
        /// </summary>
        /// <param name="settingsResponse"></param>
        /// <returns></returns>
        public Task<int> SetHubClientSettingsAsync(string settingsResponse)
        {
            // Decoding and protobuf parsing happen before any task is created, so malformed base64
            // or bytes throw directly to the caller instead of through the returned task.
            byte[] hubSettingsBytes = Convert.FromBase64String(settingsResponse);
            ClientSettingsResponse clientSettingsResponse = ClientSettingsResponse.Parser.ParseFrom(hubSettingsBytes);

            // Applying the settings runs on the thread pool; note that failure returns -1 here
            // rather than the usual 1.
            return Task.Run(() =>
            {
                return sfdHubClient.SetSettings(clientSettingsResponse) ? 0 : -1;
            });
        }

        public async Task<int> RefreshAppsV2FromRegistryAsync()
        {
            try
            {
                // The hub client must reach Connected; any other state returns 1 before the
                // registry is read.
                var hubClient = await sfdHubClient.StartAsync().SuppressContextFlow();

                if (hubClient.ConnectionState != HostConnectionState.Connected)
                {
                    logger.LogInformation("hubClient Start failed. ConnectionState = {ConnectionState}", hubClient.ConnectionState);
                    return 1;
                }

                var listOfSids = this.lanvaRenMDMApi.GetAllSidsFromRegistry();

                // An empty SID list is only logged; the method still goes on to set the migration
                // flags and return 0.
                if (!listOfSids.Any())
                {
                    logger.LogError("No UserSid in Registry");
                    Console.WriteLine("No UserSid in Registry");
                }

                foreach (var sid in listOfSids)
                {
                    // SIDs whose app lookup fails are skipped without a message; the others have
                    // all their apps pushed in turn.
                    if (lanvaRenMDMApi.GetAppsByUserSid(sid, true, out var apps))
                    {
                        logger.LogInformation("List of Apps from Registry {AppsList} for SID {Sid} ", string.Join(",", apps.Select(c => c.Id)), sid);
                        await InsertApplicationDataInAppsV2Async(hubClient, sid, apps).SuppressContextFlow();
                    }
                }

                // The migration flags are written only after every SID has been processed; an
                // exception anywhere earlier returns 1 and leaves them unset.
                await this.UpdateIsAppsV2DataMigratedFlagAsync(hubClient).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception on refreshing AppsV2 from registry");
                return 1;
            }

            return 0;
        }

        public async Task<int> DeleteArchivedAppsfromHubCacheAsync()
        {
            try
            {
                var hubClient = await sfdHubClient.StartAsync().SuppressContextFlow();

                if (hubClient.ConnectionState != HostConnectionState.Connected)
                {
                    logger.LogInformation("hubClient Start failed. ConnectionState = {ConnectionState}", hubClient.ConnectionState);
                    Console.WriteLine("hubClient Start failed. ConnectionState = {0}", hubClient.ConnectionState);
                    return 1;
                }

                // The "Archive" store is opened with false as its second argument, unlike the
                // query stores above.
                if (!stateStore.OpenStore("Archive", false, out var archiveRecord))
                {
                    Logger.TraceSource.Error("Failed to open archive state store record.");
                    Console.WriteLine("Failed to open archive state store record.");
                    return 1;
                }

                using (archiveRecord)
                {
                    // Only top-level records whose names start with "S-" are walked; each child
                    // record's name is passed together with its parent's name to the hub deletion,
                    // and each child is disposed afterwards.
                    foreach (var archivedSidRecords in archiveRecord.Where(record => record.Name.StartsWith("S-")))
                    {
                        foreach (var record in archivedSidRecords)
                        {
                            using (record)
                            {
                                await this.hubUtility.DeleteAppAsync(hubClient, record.Name, archivedSidRecords.Name).SuppressContextFlow();
                            }
                        }
                    }
                }

                //Setting a flag as a part of migration, Once archived apps are deleted from HubCache
                logger.LogInformation("Setting IsArchiveAppsDeletedFromCache Flag");
                // The flag is written even when no archived records were found; an empty hash is
                // treated as failure but only warned about, so the method still returns 0.
                var dataHashForIsArchiveAppsDeletedFromCache = await hubClient.SetDataAsync("HubConfigurations", "IsArchiveAppsDeletedFromCache", true).SuppressContextFlow();

                if (string.IsNullOrEmpty(dataHashForIsArchiveAppsDeletedFromCache))
                {
                    logger.LogWarning("Failed To Set IsArchiveAppsDeletedFromCache.");
                    Console.WriteLine("Failed To Set IsArchiveAppsDeletedFromCache.");
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one during store enumeration or hub deletion, ends the
                // method with exit code 1 and the flag unset.
                logger.LogError("{Ex} on Deleting Archived Apps from HubCache.", ex);
                Console.WriteLine("{0} on Deleting Archived Apps from HubCache.", ex);
                return 1;
            }

            return 0;
        }

        public int SetTargetedUserSid(string targetedUserSid)
        {
            // Checks run in order: blank input, malformed SID, then the store write; the first
            // failure returns 1 and nothing is written.
            if (string.IsNullOrWhiteSpace(targetedUserSid))
            {
                logger.LogError("targetedUserSid <user-sid> cannot be null or empty");
                return 1;
            }

            if (!Sids.IsValid(targetedUserSid))
            {
                logger.LogError("targetedUserSid {usersid} is in invalid form", targetedUserSid);
                return 1;
            }

            if (!stateStore.SetCommonStoreValue("TargetedUserSID", targetedUserSid))
            {
                logger.LogError("Failed to set targetedUserSid {usersid} in registry", targetedUserSid);
                return 1;
            }

            logger.LogInformation("targetedUserSid {usersid} was successfully set in registry", targetedUserSid);

            return 0;
        }

        /// <summary>
        /// Helper for Archive App ADMX call.
        /// </summary>
        /// <param name="appId">AppId of the application to archive.</param>
        /// <returns>0 on success, 1 on failure.</returns>
        public int ArchiveApp(Guid appId)
        {
            // An empty GUID is rejected before the state store is touched.
            if (appId == Guid.Empty)
            {
                logger.LogError("Cannot archive app: appId is empty");
                Console.WriteLine("Cannot archive app: appId is empty");
                return 1;
            }

            try
            {
                string appIdString = appId.AsString();
                logger.LogWarning("Archiving app {AppId}", appIdString);
                Console.WriteLine("Archiving app " + appIdString);
                // Same archiving call as the uninstall retention path, but here its result decides
                // the exit code.
                bool result = stateStore.ArchiveAppVersion(appIdString, hubUtility);
                if (!result)
                {
                    logger.LogError("Failed to archive app {AppId}", appIdString);
                    Console.WriteLine("ERROR: Failed to archive app " + appIdString);
                    return 1;
                }
                logger.LogInformation("App archived successfully for {AppId}", appIdString);
                Console.WriteLine("App archived successfully.");
                return 0;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to archive app {AppId}: {ErrorMessage}", appId, ex.Message);
                Console.WriteLine($"ERROR: Failed to archive app {appId}: {ex.Message}");
                return 1;
            }
        }

        internal (List<Guid> retainableApps, List<Guid> fullyRemovableApps) PartitionRetentionApps(OperationFlags flags, IEnumerable<Guid> manifestIds)
        {
            // Server detection is done once per call, not per app; each output list keeps the
            // input order.
            var isWindowsServer = WindowsServerDetector.IsWindowsServer();
            List<Guid> retainableApps = new List<Guid>();
            List<Guid> fullyRemovableApps = new List<Guid>();
            foreach (var appId in manifestIds)
            {
                if (this.ShouldRetain(flags, appId, isWindowsServer))
                {
                    retainableApps.Add(appId);
                }
                else
                {
                    fullyRemovableApps.Add(appId);
                }
            }

            return (retainableApps, fullyRemovableApps);
        }

        /// <summary>
        /// Precedence: a patch is always retained, even with ForceRemoval; otherwise ForceRemoval
        /// removes; otherwise a configured per-app policy wins; otherwise Windows Server retains
        /// and desktop removes.
        /// </summary>
        internal bool ShouldRetain(OperationFlags flags, Guid manifestId, bool isWindowsServer)
        {
            if (deploymentObjectCache.IsPatch(manifestId))
            {
                logger.LogInformation("Patch {ManifestId} will be retained", manifestId);
                return true;
            }

            if (flags.HasFlag(OperationFlags.ForceRemoval))
            {
                logger.LogInformation("App {ManifestId} will be deleted due to ForceRemoval flag", manifestId);
                return false;
            }

            // When the policy value exists it is returned as is, so a policy of false removes the
            // app even on Windows Server.
            if (this.stateStore.GetPolicyValue("KeepApp.KeepOnUnassignment", manifestId, out bool retainApp))
            {
                logger.LogInformation("App {ManifestId}: RetainAppOnUnassignment Flag is configured to {RetainApp}", manifestId, retainApp);
                return retainApp;
            }
            else if (isWindowsServer)
            {
                logger.LogInformation("App {ManifestId}: retaining on Windows Server.", manifestId);
                return true;
            }
            else
            {
                logger.LogInformation("App {ManifestId}: not retaining application by default on desktop.", manifestId);
                return false;
            }
        }

        private async Task UpdateIsAppsV2DataMigratedFlagAsync(IClient hubClient)
        {
            logger.LogInformation("Setting IsAppsV2DataMigratedV2 & IsAppsV2DataMigrated Flag");
            // Both keys are written in sequence; a failure of the first does not stop the second,
            // and an empty hash for either is only logged as a warning.
            var dataHashForIsAppsV2DataMigratedV2 = await hubClient.SetDataAsync("HubConfigurations", "IsAppsV2DataMigratedV2", true).SuppressContextFlow();
            var dataHashForDataMigrationFlag = await hubClient.SetDataAsync("HubConfigurations", "IsAppsV2DataMigrated", true).SuppressContextFlow();

            if (string.IsNullOrEmpty(dataHashForIsAppsV2DataMigratedV2))
            {
                logger.LogWarning("Failed To Set IsAppsV2DataMigratedV2.");
            }

            if (string.IsNullOrEmpty(dataHashForDataMigrationFlag))
            {
                logger.LogWarning("Failed To Set IsAppsV2DataMigrated.");
            }
        }

        private async Task InsertApplicationDataInAppsV2Async(IClient hubClient, string sid, AppDeploymentInfo[] apps)
        {
            foreach (var app in apps)
            {
                // The string id is converted to a Guid for the lookup; apps for which no data is
                // built are skipped.
                ApplicationData appData = await hubUtility.GetAppFromRegistryAsync(app.Id.FromString(), sid, app, hubClient).ConfigureAwait(false);

                if (appData != null)
                {
                    // The key combines product code and SID, so the same product under two users
                    // gives two entries; for example product code "X" and SID "S-1-5-18" give
                    // "X_S-1-5-18".
                    string cacheEntryKey = appData.ProductCode + "_" + sid;

                    logger.LogInformation("Sending Application Data with AppId {AppId} for SID {Sid} in HubCache", app.Id, sid);

                    var dataHash = await hubClient.SetDataAsync("AppsV2", cacheEntryKey, appData).SuppressContextFlow();

                    if (string.IsNullOrEmpty(dataHash))
                    {
                        // A failed write is only logged; the loop continues with the next app.
                        logger.LogWarning("{ID} - Problem setting app data for AppId", app.Id);
                    }
                }
            }
        }

        private async Task<int> CreateOperationAsync(string deployAsUser, OperationType type, OperationFlags flags, string mdmAccountId, bool immediate, bool wait, IEnumerable<Guid> manifestIds)
        {
            try
            {
                // The result of GetUserSid is ignored; when no SID is resolved, null is passed to
                // the queue as the user.
                GetUserSid(deployAsUser, out SecurityIdentifier sid);

                foreach (Guid manifestId in manifestIds)
                {
                    // Operations are created one at a time, in manifest order.
                    Guid operationId = await operationQueue.CreateOperationAsync(manifestId, sid?.Value, mdmAccountId, type, stateStore, flags, immediate, wait).ConfigureAwait(false);
                    // An empty id means either that the manifest already had a queued operation,
                    // which is reported and skipped, or a real failure, which stops the loop with
                    // 1 while earlier operations stay queued.
                    if (operationId.IsEmpty())
                    {
                        // The already-queued flag is checked immediately after the empty result it
                        // explains, before the next manifest is processed.
                        if (!operationQueue.GetAndResetAlreadyQueuedFlag())
                        {
                            Console.WriteLine($"Failed creating operation for manifest {manifestId}");
                            return 1;
                        }

                        Console.WriteLine($"Operation already queued for manifest {manifestId}");
                    }
                    else
                    {
                        Console.WriteLine($"Operation {operationId} (type:{type}, flags:{flags}, immediate:{immediate}) created for manifest {manifestId}.");
                    }
                }

                return 0;
            }
            catch (Exception ex)
            {
                logger.LogCritical(ex, "");
                Console.WriteLine("Failed creating operation " + ex.Message);
                return 1;
            }
        }

        private void PrintAppDeploymentInfo(string operationName, string userSid, AppDeploymentInfo[] apps)
        {
            // apps?.Length keeps a null array from throwing in the log call.
            logger.LogInformation("{userSidName}: {userSid}, count: {Length}", "userSid", userSid, apps?.Length);

            // The records are serialized once; the compact JSON goes to the log and is re-parsed
            // to print an indented form on the console.
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(apps);
            logger.LogInformation("{operationName} result(0): {result}", operationName, json);
            Console.WriteLine(operationName + " result (0): ");
            Console.WriteLine(JToken.Parse(json).ToString(Newtonsoft.Json.Formatting.Indented));
            // Trailing blank lines separate consecutive results on the console.
            Console.WriteLine("    \r\n\r\n");
        }

        private void DeleteLocURIsInternal(RegistryKey defaultKey, string uriBase)
        {
            // Value names are captured up front so deleting values inside the loop does not
            // disturb the enumeration.
            string[] valueNames = defaultKey.GetValueNames();
            foreach (string valueName in valueNames)
            {
                object value = defaultKey.GetValue(valueName);
                if (value != null)
                {
                    // Each value has its own try so a failed deletion is logged and the remaining
                    // values are still checked.
                    try
                    {
                        if (value.ToString().StartsWith(uriBase, StringComparison.OrdinalIgnoreCase))
                        {
                            defaultKey.DeleteValue(valueName);

                            logger.LogInformation("Deleted LocURI: " + defaultKey.Name + @"\" + valueName);
                        }
                    }
                    catch (Exception e)
                    {
                        logger.LogWarning("Error deleting LocURI: " + defaultKey.Name + @"\" + valueName + ", " + e.Message);
                    }
                }
            }
        }

        private string Filter(string msg)
        {
            // Null or whitespace messages are returned unchanged; otherwise each case-sensitive
            // "EvteTo" becomes "{legacy URL}", so "./device/Vendor/EvteTo/AppDeployment/" reads
            // "./device/Vendor/{legacy URL}/AppDeployment/".
            if (string.IsNullOrWhiteSpace(msg)) { return msg; }
            return msg.Replace("EvteTo", "{legacy URL}");
        }
    }
}
