/*
 * Keeps app deployment state for the agent on top of the operation queue it derives from. The
 * constructor makes sure the AppManifests and ContentManifests stores exist and only then marks
 * the instance valid, which SignalSystemChange and StopAsync check before doing any work. The
 * latest-version methods work as a chain: WriteDeploymentIsLatestDeployedVersion checks that an
 * operation succeeded, then for installs calls UpdateInstallOperationIsLatestDeployedVersion,
 * which looks up the product's upgrade code and lets UpdateIsLatestDeployedVersion flag one
 * product as latest and archive its siblings. UpgradeDependencyStructure moves a per-user
 * deployment record into the system SID's store.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Deployment.AppArchive;
using EvviNo.Hub.SfdAgent.Deployment.Cache;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Hub;
using EvviNo.Hub.SfdAgent.Security;
using EvviNo.Hub.SfdAgent.Tasks;
using EvviNo.Hub.SfdAgent.Utils;
using EvviNo.Hub.SfdAgent.LORDADEX;
using EvviNo.Hub.HubApi.Apps;
using Logger = EvviNo.Hub.SfdAgent.Diagnostics.Logger;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    public partial class DeploymentManager : OperationQueue, IDeploymentManager
    {
        private const string DmCspNodePathPrefix = "./Vendor/EvteTo/AppDeployment/Deployments/";
        private const string CmCspNodePathPrefix = "./Vendor/EvteTo/AppDeployment/Contents/";
        private const string AlertTypeDeploymentStatus = "Reversed-Domain-Name:com.evteto.mdm.appdeployment.status";

        /// <summary>
        /// Running plans and their contexts, keyed by plan. StopAsync enumerates the keys to
        /// suspend every plan that is still running. It stays null when the constructor returns
        /// early, so only code behind an IsValid check may touch it.
        /// </summary>
        private readonly ConcurrentDictionary<IExecutionPlan, OperationContext> operationContexts;
        private readonly FeatureFlags featureFlags;
        private readonly Reboot reboot;
        private readonly Sids sids;
        private readonly SfdPolicies sfdPolicies;
        private readonly ICacheUtility deploymentCacheUtility;
        /// <summary>
        /// A single-slot gate. StopAsync waits up to 10 seconds to take it before cancelling, and
        /// releases it only if it got it.
        /// </summary>
        private readonly SemaphoreSlim runnerSync = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Cancelled once in StopAsync after running plans have been suspended.
        /// </summary>
        private CancellationTokenSource cancellation = new CancellationTokenSource();

        public DeploymentManager(
            ICacheUtility deploymentCacheUtility,
            IExecutionFactory executionFactory,
            TaskSchedulerService taskSchedulerService,
            WS1NotificationCenter wS1NotificationCenter,
            HubUtility hubUtility,
            Reboot reboot,
            FeatureFlags featureFlags,
            IStateStore stateStore,
            SfdFlags sfdFlags,
            SfdPolicies sfdPolicies,
            Sids sids,
            IDeploymentObjectCache deploymentObjectCache,
            IAccessControl accessControl,
            IWindowsIdentity windowsIdentity,
            ISys sys) : base(
                executionFactory,
                taskSchedulerService,
                wS1NotificationCenter,
                hubUtility,
                stateStore,
                sfdFlags,
                deploymentObjectCache,
                accessControl,
                windowsIdentity,
                sys)
        {
            this.deploymentCacheUtility = deploymentCacheUtility;
            this.featureFlags = featureFlags;
            this.sids = sids;
            this.reboot = reboot;
            HubUtility = hubUtility;
            this.sfdPolicies = sfdPolicies;

            // Each store is opened only to make sure it exists and is disposed right away. If
            // either call fails, the constructor returns early: IsValid stays false and
            // operationContexts is never created.
            if (!stateStore.OpenOrCreateStore("AppManifests", out var appManifestStore))
            {
                Logger.TraceSource.Error("Unable to open/create AppManifests store.");
                return;
            }
            else
            {
                appManifestStore.Dispose();
            }

            if (!stateStore.OpenOrCreateStore("ContentManifests", out var contentManifestRecord))
            {
                Logger.TraceSource.Error("Unable to open/create ContentManifests store.");
                return;
            }
            else
            {
                contentManifestRecord.Dispose();
            }

            IsValid = true;
            this.operationContexts = new ConcurrentDictionary<IExecutionPlan, OperationContext>();
        }

        private bool IsValid { get; set; }

        /// <summary>
        /// Explicit interface member that passes the callback on to the Advise it inherits.
        /// </summary>
        void IDeploymentManager.Advise(IDeploymentManagerEvents eventsCallback)
        {
            Advise(eventsCallback);
        }

        void IDeploymentManager.SignalSystemChange()
        {
            // On an invalid instance this does nothing, so no sync is triggered.
            if (!this.IsValid)
            {
                return;
            }

            // Setting the sync event releases whatever waits on it. If no event can be obtained,
            // the failure is only logged.
            var syncEvent = GetSyncEvent();
            if (syncEvent != null)
            {
                Logger.TraceSource.Information($"Signaling SyncEvent ({syncEvent})");
                syncEvent.Set();
            }
            else
            {
                Logger.TraceSource.Error("Failed getting sync event.");
            }
        }

        public async override Task<bool> StopAsync()
        {
            var runnerAcquired = false;
            try
            {
                Logger.TraceSource.Information($"Stop called.");

                // The wait on runnerSync starts before the base queue is stopped, so the 10 second
                // limit covers base shutdown and suspension together. It is awaited only after
                // running plans have been suspended.
                var runnerWaitTask = runnerSync.WaitAsync(10000);
                await base.StopAsync().SuppressContextFlow();

                // This check comes after base.StopAsync, so the base queue is stopped even on an
                // invalid instance; the finally block still runs on this early return.
                if (!this.IsValid)
                {
                    Logger.TraceSource.Error("AppManifests Store does not exists.");
                    return false;
                }

                // Where is evaluated lazily, so IsRunning is checked against the live keys while
                // the foreach walks them.
                var runningTasks = operationContexts.Keys
                    .Where(x => x.IsRunning());

                foreach (var runningtask in runningTasks)
                {
                    runningtask.Suspend();
                }

                // False when the slot was not taken within 10 seconds. Cancellation still happens,
                // but the release in finally is then skipped.
                runnerAcquired = await runnerWaitTask.ConfigureAwait(false);

                cancellation.Cancel();
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error($"Exception: {e}");
            }
            finally
            {
                if (runnerAcquired)
                {
                    runnerSync.Release();
                }
                Logger.TraceSource.Information($"Stop completed.");
            }
            // True is returned even when an exception was caught and logged; only the
            // invalid-instance path returns false.
            return await Task.FromResult(true);
        }

        public bool DeleteOutdatedArchiveRecord(OperationContext context, IStateRecord operationDeploymentRecord)
        {
            // The record's Name is the key used to remove the archived versions from the state
            // store. The context argument is not read.
            if (!StateStore.DeleteArchiveAppVersion(operationDeploymentRecord.Name))
            {
                Logger.TraceSource.Error("Failed to remove outdated archive records for product " +
                                         operationDeploymentRecord.Name + ".");
                return false;
            }

            return true;
        }

        public bool WriteDeploymentIsLatestDeployedVersion(OperationContext context, IStateRecord operationDeploymentRecord)
        {
            Logger.TraceSource.Information($"Setting IsLatestDeployedVersion Flag(s).");
            // The call is rejected only when both conditions hold. It goes on if the status
            // succeeded or if the plan is Completed, and the deployment-state check below then
            // decides.
            if (!context.OperationStatus.IsSucceeded() && context.ExecutionState != ExecutionPlanState.Completed)
            {
                Logger.TraceSource.Error($"Invalid operation - Operation was not successful, cannot set IsLatestDeployedVersion flag.");
                return false;
            }

            // Even after the check above, the status must convert to a deployment status whose
            // state is Succeeded.
            var deploymentStatus = context.OperationStatus.ToDeploymentStatus(false, out _);
            if (deploymentStatus == null)
            {
                Logger.TraceSource.Error($"Invalid operation - DeploymentStatus is null, cannot set IsLatestDeployedVersion flag.");
                return false;
            }

            if (deploymentStatus.DeploymentState != DeploymentStateType.Succeeded)
            {
                Logger.TraceSource.Error($"Invalid operation - DeploymentState is '{deploymentStatus.DeploymentState}', expected '{DeploymentStateType.Succeeded}'. Cannot set IsLatestDeployedVersion flag.");
                return false;
            }

            // An install first updates every version that shares the app's upgrade code and then
            // marks its own record as latest. An uninstall only clears the flag on its own record.
            // Any other operation type is rejected.
            switch (context.OperationType)
            {
                case OperationType.Install:
                {
                    if (!UpdateInstallOperationIsLatestDeployedVersion(context, operationDeploymentRecord.Name))
                    {
                        Logger.TraceSource.Error($"Failed to Update IsLatestDeployedVersion for versions of app: {operationDeploymentRecord.Name}");
                        return false;
                    }

                    Logger.TraceSource.Information($"Setting IsLatestDeployedVersion to true for app: {operationDeploymentRecord.Name}");
                    if (!operationDeploymentRecord.SetValue(SfdConstants.Deployment.IsLatestDeployedVersion, true))
                    {
                        Logger.TraceSource.Error($"Failed to write deployment record IsLatestDeployedVersion to true for app: {operationDeploymentRecord.Name}");
                        return false;
                    }

                    return true;
                }
                case OperationType.Uninstall:
                {

                    Logger.TraceSource.Information($"Setting IsLatestDeployedVersion to false for app: {operationDeploymentRecord.Name}");
                    if (!operationDeploymentRecord.SetValue(SfdConstants.Deployment.IsLatestDeployedVersion, false))
                    {
                        Logger.TraceSource.Error($"Failed to write deployment record IsLatestDeployedVersion to false for app: {operationDeploymentRecord.Name}");
                        return false;
                    }

                    return true;
                }
                default:
                    Logger.TraceSource.Error($"Invalid operation - Only set IsLatestDeployedVersion flag for successful install / uninstall operations.");
                    return false;
            }
        }

        public bool UpdateInstallOperationIsLatestDeployedVersion(OperationContext context, string productCode)
        {
            Logger.TraceSource.Information($"Updating Install Operation IsLatestDeployedVersion Flag(s). ProductCode: {productCode}");
            if (context.OperationType != OperationType.Install)
            {
               Logger.TraceSource.Error($"Failed to update IsLatestDeployedVersion for operation: {context.OperationId} - Operation is not an install.");
               return false;
            }

            // The store is disposed by the using block on every return path, including the
            // upgrade-code failure below.
            if (!StateStore.OpenStore("AppManifests", true, false, out var appManifestStore))
            {
                Logger.TraceSource.Error($"Failed to open AppManifest state store record.");
                return false;
            }

            using (appManifestStore)
            {
                if (!appManifestStore.GetRecord(productCode, true, out var deploymentRecord))
                {
                    Logger.TraceSource.Error($"Failed to read AppManifest for operation deployment record: {productCode}");
                    return false;
                }

                var upgradeCodeStr = string.Empty;
                // The manifest record is disposed once the upgrade code has been read, before the
                // whole store is walked.
                using (deploymentRecord)
                {
                    if (!deploymentRecord.GetValue(SfdConstants.AppManifests.UpgradeCode, out upgradeCodeStr))
                    {
                        Logger.TraceSource.Error($"Failed to read AppManifest upgrade code for operation deployment record: {deploymentRecord.Name}");
                        return false;
                    }
                }

                // With no user SID on the context, the system SID is used.
                var userSid = string.IsNullOrEmpty(context.UserSid) ? Sids.GetSystemSid() : context.UserSid;
                return UpdateIsLatestDeployedVersion(appManifestStore, upgradeCodeStr, productCode, userSid);
            }
        }

        /// <summary>
        /// Walks every record in the manifest store and handles only those whose upgrade code
        /// matches, ignoring case. For example, if products A and B share upgrade code U and B is
        /// the latest, B gets the flag set to true while A gets false and is archived; records with
        /// other codes are skipped. The first failure returns false right away, so records handled
        /// before it stay changed.
        /// </summary>
        public bool UpdateIsLatestDeployedVersion(IStateRecord manifestStoreRecord, string upgradeCodeStr, string latestVersionProductCode, string userSid)
        {
            Logger.TraceSource.Information($"UpdateIsLatestDeployedVersion - upgradecode: {upgradeCodeStr} latestVersionProductCode: {latestVersionProductCode}");
            // Each enumerated record is disposed at the end of its iteration, whether it matches
            // or not.
            foreach (var appManifestRecord in manifestStoreRecord)
            {
                using (appManifestRecord)
                {
                    if (!appManifestRecord.GetValue(SfdConstants.AppManifests.UpgradeCode, out string tmpUpgradeCode))
                    {
                        Logger.TraceSource.Error($"Failed to read AppManifest upgrade code for app: {appManifestRecord.Name}");
                        return false;
                    }

                    if (!upgradeCodeStr.Equals(tmpUpgradeCode, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    // The product's state record is kept under a SID-specific store, so that store
                    // has to be found before the flag can be written.
                    var sidStoreName = FindProductCodeSidStore(appManifestRecord.Name);
                    if (string.IsNullOrEmpty(sidStoreName))
                    {
                        Logger.TraceSource.Error($"Failed to find SID store for app: {appManifestRecord.Name}");
                        return false;
                    }

                    if (!StateStore.OpenRecord(sidStoreName, appManifestRecord.Name, false, out var appStateRecord))
                    {
                        Logger.TraceSource.Error($"Failed to open App State Record Sid: {sidStoreName} - app: {appManifestRecord.Name}");
                        return false;
                    }

                    using (appStateRecord)
                    {
                        var appIsLatest = appStateRecord.Name.Equals(latestVersionProductCode, StringComparison.OrdinalIgnoreCase);
                        Logger.TraceSource.Information($"Setting isLatest to {appIsLatest} for app: {appStateRecord.Name}");
                        if (!appStateRecord.SetValue(SfdConstants.Deployment.IsLatestDeployedVersion, appIsLatest))
                        {
                            Logger.TraceSource.Error($"Failed to write deployment record IsLatestDeployedVersion {appIsLatest} for app: {appStateRecord.Name}");
                            return false;
                        }

                        // Versions that are not the latest are also archived, by the manifest
                        // record's name.
                        if (!appIsLatest)
                        {
                            Logger.TraceSource.Information($"Archiving outdated app version: {appStateRecord.Name}");
                            if (!StateStore.ArchiveAppVersion(appManifestRecord.Name, HubUtility))
                            {
                                Logger.TraceSource.Error($"Failed to archive app: {appStateRecord.Name}");
                                return false;
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Moves the deployment state for manifestId from a user's store into the system SID's
        /// store. The system record is opened or created first. The user record is then merged into
        /// it and deleted, and the result of that delete becomes the return value. False means
        /// nothing was moved, a step failed, or an exception was caught and logged.
        /// </summary>
        public bool UpgradeDependencyStructure(IExecutionPlan executionPlan, Guid manifestId, SecurityIdentifier targetSid)
        {
            try
            {
                Logger.TraceSource.Information($"{targetSid.Value}");
                if (!StateStore.OpenOrCreateRecord(Sids.GetSystemSid(), manifestId.AsString(false), out var newState))
                {
                    Logger.TraceSource.Error($"{manifestId} - Unable to migrate. Failed to open new or existing state store entry.");
                    return false;
                }

                using (newState)
                {
                    string strSid;
                    // A system target is resolved to the user held in the TargetedUserSid session
                    // variable. With no such user, migration stops.
                    if (targetSid.IsSystemSid())
                    {
                        if (!sids.GetTargetedUserSid(out strSid))
                        {
                            Logger.TraceSource.Error($"{manifestId} - Unable to migrate. No TargetedUserSid session variable set.");
                            return false;
                        }
                    }
                    else
                    {
                        strSid = targetSid.Value;
                    }

                    // Because of the short-circuit, the user record is only opened for a
                    // non-system SID. A system SID or a missing user record means there is nothing
                    // to migrate.
                    if (Sids.IsSystemSid(strSid) || !StateStore.OpenRecord(strSid, manifestId.AsString(false), true, out var existingState))
                    {
                        Logger.TraceSource.Information($"{manifestId} - Nothing to migrate");
                        return false;
                    }

                    using (existingState)
                    {
                        // The user's reference count is added to the value already stored for the
                        // system. For example, with a stored system value of 2 and a user
                        // reference count of 3, the system record gets 5. A zero user value leaves
                        // the system record unchanged.
                        if (existingState.GetValue(SfdConstants.Deployment.InstallCount, out uint userSidInstallCount))
                        {
                            newState.GetValue(SfdConstants.Deployment.InstallCount, out uint tmpRefCount);
                            if (userSidInstallCount != 0)
                            {
                                // The deployment logger may not be available from the plan, hence
                                // the null-conditional call.
                                executionPlan.GetService<IDeploymentLogger>(out var deploymentLogger);
                                deploymentLogger?.Log(0, $"Migrating previous user install ref count. {InstallCountFlags.GetReferenceCount(userSidInstallCount)} from {strSid}");
                                tmpRefCount += InstallCountFlags.GetReferenceCount(userSidInstallCount);
                                userSidInstallCount = tmpRefCount;
                                newState.SetValue(SfdConstants.Deployment.InstallCount, userSidInstallCount);
                            }
                        }

                        // Name, Version, AppInstallCount and AppUninstallCount are copied only
                        // when the user record has them; otherwise the system record's values stay
                        // as they are.
                        if (existingState.GetValue(SfdConstants.Deployment.Name, out string name))
                        {
                            newState.SetValue(SfdConstants.Deployment.Name, name);
                        }

                        if (existingState.GetValue(SfdConstants.Deployment.Version, out string version))
                        {
                            newState.SetValue(SfdConstants.Deployment.Version, version);
                        }

                        if (existingState.GetValue(SfdConstants.Deployment.AppInstallCount, out uint refCount))
                        {
                            newState.SetValue(SfdConstants.Deployment.AppInstallCount, refCount);
                        }

                        if (existingState.GetValue(SfdConstants.Deployment.AppUninstallCount, out refCount))
                        {
                            newState.SetValue(SfdConstants.Deployment.AppUninstallCount, refCount);
                        }

                        // The user record is deleted only after all copies have been made.
                        return existingState.Delete();
                    }
                }
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
            }

            return false;
        }
    }
}
