#region Using

using System;
using System.Collections.Concurrent;
using System.Data;
using System.Linq;
using System.Security.Principal;
using System.Threading.Tasks;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Security;
using DeploymentManifest = EvviNo.Hub.SfdAgent.Schemas.DeploymentManifest;
using DeploymentManifestDependency = EvviNo.Hub.SfdAgent.Schemas.DeploymentManifestDependency;
using DeploymentManifestExtensions = EvviNo.Hub.SfdAgent.Schemas.DeploymentManifestExtensions;
using Logger = EvviNo.Hub.SfdAgent.Diagnostics.Logger;
using Model = EvviNo.Hub.SfdAgent.Schemas;

#endregion

namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    /// Provides methods to manage deployment operations: install, query is install, dependency is installed and application detection.
    /// </summary>
    public partial class DeploymentManager : OperationQueue, IDeploymentManager
    {
        #region IOperationQueue

        /// <inheritdoc/>
        /// <remarks>
        /// Overrides the default logic specific to install operations on the machine. This method is only called on a
        /// first detection success during an install operation. Failure indicates the operation should be rolled back,
        /// completed for failure and no "Final detection" or "Query if Dependency must be reinstalled" invocations will
        /// follow.
        /// </remarks>
        public override bool OnFirstDetectionSucceeded(IExecutionPlan executionPlan, Guid dmId, bool isDependency, bool isInstallOp)
        {
            if (!operationContexts.TryGetValue(executionPlan, out var context))
            {
                // No operation context available - the execution plan (dependency or app) didn't come from our
                // install/uninstall request parser.
                if (!isInstallOp)
                {
                    Logger.TraceSource.Information($"{dmId} Uninstall operation");
                    return true;
                }

                Logger.TraceSource.Error($"{dmId} No OperationContext found for ExecutionPlan: {executionPlan?.GetType().Name} ");
                return false;
            }

            if (DeploymentObjectCache.IsPatch(dmId))
            {
                //NOTE: Zero Touch Patch Detectoin
                HubUtility.TryCachePatchInstalledDate(context, dmId);
            }

            if (!isInstallOp)
            {
                Logger.TraceSource.Information($"{dmId} Uninstall operation");
                return true;
            }

            if (!GetDeploymentSID(context, isDependency, out var installingSid))
            {
                // Unable to determine the deployment sid for the current execution, there is no record for this
                // app or any app for which it is a dependency, indicating a first run of the application.
                Logger.TraceSource.Error($"{dmId} GetDeploymentSID failed");
                return false;
            }

            string curDeploymentSid;
            if (installingSid.IsSystemSid())
            {
                curDeploymentSid = installingSid.Value;
            }
            else
            {
                if (!sids.GetTargetedUserSid(out curDeploymentSid))
                {
                    Logger.TraceSource.Error($"{context.ManifestId} - GetTargetedUserSid failed.");
                    return false;
                }
            }

            Logger.TraceSource.Information($"{dmId} - curDeploymentSid: {curDeploymentSid}");

            // Check whether an install count exists which is not zero in the current deployment store
            // if the apps install count is valid for our current install and we now get a reinstall request
            // we can stop processing of this request. This can be the case when LORDADEX app configuration profiles are installed
            // before LORDADEX assigns the app.
            if (StateStore.OpenRecord(curDeploymentSid, dmId.AsString(), true, out var record)
                    && record.GetValue("InstallCount", out uint installCount)
                    && InstallCountFlags.GetReferenceCount(installCount) >= 1)
            {
                // Successful deployment record found in the current deployment state store, no need to re-invoke install!
                Logger.TraceSource.Information($"{dmId} Successful deployment record found in the current deployment state store {curDeploymentSid}, no action needed");
                record.Dispose();
                return true;
            }

            try
            {
                // All other apps have been installed, iterate through all user and system sids in the registry to find
                // other instances of the manifestId if the app state is anything other than Unmanaged then use that
                // entry as it is the most updated install of the app.
                // NOTE: this effectively covers the case where we have dependencies last installed by another "user"
                // group, if an updated entry is found we can simply and cleanly copy it into our state store and exit.
                // NOTE: this code also accounts for the case where we have the required app installing already in another
                // user group and a separate user group makes an install request.
                var matchingStore = FindStoreWithMostRecentMatchingAppRecord(curDeploymentSid, dmId);
                if (matchingStore.IsNullOrEmpty())
                {
                    Logger.TraceSource.Information($"{dmId} Did not find a matching entry in other deployment stores");
                    return true;
                }

                Logger.TraceSource.Information($"{dmId} Found most recently deployed matching entry in the store {matchingStore}");

                // Open the more recently deployed matching store
                if (!StateStore.OpenStore(matchingStore, true, out var matchingExistingRecord))
                {
                    Logger.TraceSource.Error($"Failed to open store {matchingStore}");
                    return false;
                }

                // Copy only the app portions of the registry keys (excluding dependencies, which is why we do not use
                // the built in CopyRegistryKeyAndValues() method)
                using (matchingExistingRecord)
                {
                    if (!StateStore.CopyRecord(matchingExistingRecord, curDeploymentSid, dmId.AsString()))
                    {
                        Logger.TraceSource.Error($"CopyRecord failed for {dmId} from {matchingStore} to {curDeploymentSid}");
                        return false;
                    }
                }

                return UpdateInstallCount(curDeploymentSid, dmId);
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error($"Exception {e}");
                return false;
            }
            finally
            {
                record?.Dispose();
            }
        }

        /// <inheritdoc/>
        /// <remarks>
        /// Implements the final detection behavior for the deployment manager. This method is only called on a
        /// successful install, uninstall or repair. Primarily records install/uninstall time and registers
        /// notification callbacks as necessary.
        /// </remarks>
        public override bool OnFinalDetectionSucceeded(IExecutionPlan executionPlan, Guid dmId)
        {
            return WriteDeploymentRecord(executionPlan, dmId);
        }

        /// <inheritdoc/>
        public override bool OnAssumeManaged(IExecutionPlan executionPlan, Guid dmId)
        {
            return WriteDeploymentRecord(executionPlan, dmId);
        }

        /// <inheritdoc/>
        public override bool OnQueryIsInstalled(IExecutionPlan executionPlan, Guid dmId)
        {
            if (!operationContexts.TryGetValue(executionPlan, out var context))
            {
                // No operation context available - the execution plan (dependency or app) didn't come from our install
                // request parser.
                Logger.TraceSource.Error($"No OperationContext found for ExecutionPlan: {executionPlan?.GetType().Name} ");
                return false;
            }

            if (!GetIsInstalled(context, dmId, context.ManifestId != dmId, out var installed))
            {
                Logger.TraceSource.Error($"GetIsInstalled (context: {dmId}) failed.");
                return false;
            }

            return installed;
        }

        /// <inheritdoc/>
        public override bool OnQueryDependencyIsInstalled(IExecutionPlan executionPlan, Guid dmId)
        {
            if (!operationContexts.TryGetValue(executionPlan, out var context))
            {
                // No operation context available - the execution plan (dependency or app) didn't come from our install
                // request parser.
                Logger.TraceSource.Error($"No OperationContext found for ExecutionPlan: {executionPlan?.GetType().Name} ");
                return false;
            }

            if (!GetIsInstalled(context, dmId, true, out var installed))
            {
                Logger.TraceSource.Error($"GetIsInstalled (context: {context.ManifestId}, {dmId}) failed.");
                return false;
            }

            return installed;
        }

        /// <inheritdoc/>
        public override DateTime OnQueryLastDetectionTime(IExecutionPlan executionPlan, Guid dmId)
        {
            if (!operationContexts.TryGetValue(executionPlan, out var context))
            {
                // No operation context available - the execution plan (dependency or app) didn't come from our install
                // request parser.
                Logger.TraceSource.Error($"No OperationContext found for ExecutionPlan: {executionPlan?.GetType().Name} ");
                return DateTime.MinValue;
            }

            if (!GetLastDetectionTime(context, dmId, true, out var lastDetectionTime))
            {
                Logger.TraceSource.Information($"GetLastDetectionTime (context: {context.ManifestId}, {dmId}) failed.");
                return DateTime.MinValue;
            }

            return lastDetectionTime;
        }

        /// <inheritdoc/>
        public override void OnDependencyDetectionStateUpdated(IExecutionPlan executionPlan, Guid dmId, bool isInstalled)
        {
            Logger.TraceSource.Information($"OnDependencyDetectionStateUpdated called for app {dmId} with isInstalled set to {isInstalled}.");

            var accumulator = new Func<uint, uint>(installCount =>
            {
                if (isInstalled)
                {
                    installCount |= InstallCountFlags.IsInstalled;
                }
                else
                {
                    installCount &= ~InstallCountFlags.IsInstalled;
                }

                return installCount;
            });

            SetInstallCountFlags(executionPlan, dmId, accumulator);
        }

        /// <inheritdoc/>
        public override void OnDependencyDetectionCompleted(IExecutionPlan executionPlan, Guid dmId, bool isInstalled)
        {
            Logger.TraceSource.Information($"OnDependencyDetectionCompleted called for app {dmId} with isInstalled set to {isInstalled}.");

            var accumulator = new Func<uint, uint>(installCount => installCount);

            if (!operationContexts.TryGetValue(executionPlan, out var context))
            {
                // No operation context available - the execution plan (dependency or app) didn't come from our install
                // request parser.
                Logger.TraceSource.Error($"No OperationContext found for ExecutionPlan: {executionPlan?.GetType().Name} ");
                return;
            }

            if (SetInstallCountFlags(executionPlan, dmId, accumulator) && !isInstalled)
            {
                // Since the dependency code clears the InstallCount if the app is reported as not installed, we got a
                // result we didn't expect, so we re-register for notifications.
                OnDependencyDetectionStateUpdated(executionPlan, dmId, false);
            }

            SetLastDetectionTime(executionPlan, dmId);
        }


        /// <inheritdoc/>
        public override async Task<bool> OnRequiredAppDetectionFailedAsync(IExecutionPlan executionPlan, Guid dmId)
        {
            if (!operationContexts.TryGetValue(executionPlan, out var context))
            {
                // No operation context available - the execution plan (dependency or app) didn't come from our install
                // request parser.
                Logger.TraceSource.Error($"{dmId} No OperationContext found for ExecutionPlan: {executionPlan.GetType().Name} ");
                return false;
            }

            if (!GetDeploymentCount(context, out var installCount))
            {
                Logger.TraceSource.Error($"{dmId} OnRequiredAppDetectionFailedAsync Failed to get deployment InstallCount.");
                return false;
            }

            if (!InstallCountFlags.IsRequired(installCount))
            {
                Logger.TraceSource.Error($"{dmId} OnRequiredAppDetectionFailedAsync ignored for ExecutionPlan: {executionPlan.GetType().Name} - App is not required.");
                return false;
            }

            OperationFlags flags = OperationFlags.MarkAppRequired | OperationFlags.RequiredAppCheckTask | OperationFlags.MarkAppRequired;

            if (InstallCountFlags.IsHideNotifications(installCount))
            {
                flags |= OperationFlags.HideNotifications;
            }

            flags |= OperationFlags.None;

            return await CreateOperationAsync(dmId, context.UserSid, context.MdmAccountId, OperationType.Install, immediate: false, wait: false, stateStore: StateStore, flags: flags).ConfigureAwait(false) != Guid.Empty;
        }

        public override Task OnHubCacheAppUpdateAsync(IExecutionPlan executionPlan, string appId, bool isInstalled, SecurityIdentifier targetSid)
        {
            return HubUtility.UpdateAppInHubCacheAsync(appId, isInstalled, targetSid);
        }

        /// <summary>
        /// Determine if the UEM deferral status should be used to determine whether to execute the operation.
        /// </summary>
        /// <param name="context">The <see cref="OperationContext"/> that contains the UseUemDeferral value.</param>
        /// <param name="executionPlan">The execution plan.</param>
        /// <param name="currDateTime">The current date time.</param>
        /// <returns>True if the UseUemDeferral is false or the QueryExecDeferralStatus result is true, otherwise false.</returns>
        public async Task<bool> QueryCanUemAppDeferralExecuteAsync(OperationContext context, IExecutionPlan executionPlan, DateTime currDateTime)
        {
            if (!context.UseUemDeferral || !featureFlags.IsQueryExecDeferralEnabled)
            {
                Logger.TraceSource.Information($"UEM deferral is not enabled. Context.UseUemDeferral = {context.UseUemDeferral} HubFeatureFlags.IsQueryExecDeferralEnabled = {featureFlags.IsQueryExecDeferralEnabled}");
                return true;
            }

            if (IgnoreUemAppDeferral(context, context.ParentManifestId.IsEmpty()))
            {
                Logger.TraceSource.Information($"UEM Deferral is being ignored - Can Execute.");
                return true;
            }

            var deferralStatus = await GetDeferralStatusAsync(context).ConfigureAwait(false);

            switch (deferralStatus.State)
            {
                case QueryExecDeferralState.Install:
                    return QueryCanUemAppDeferrealExecute_CanInstallNow(context, executionPlan, currDateTime, deferralStatus);

                case QueryExecDeferralState.Cancel:
                    Logger.TraceSource.Warning("QueryExecDeferralState.Cancel is not supported, yet.");

                    return true;

                default:
                    if (QueryCanUemAppDeferrealExecute_HasHitLimits(context, currDateTime, deferralStatus))
                    {
                        return true;
                    }

                    return await QueryCanUemAppDeferralExecute_IgnoredOrDeferredAsync(context, executionPlan, currDateTime, deferralStatus).SuppressContextFlow();
            }
        }

        #endregion

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            try
            {
                StopAsync().ConfigureAwait(false).GetAwaiter().GetResult();

                foreach (var executionPlan in operationContexts.Keys)
                {
                    if (operationContexts.TryRemove(executionPlan, out var context))
                    {
                        // ReSharper disable once InconsistentlySynchronizedField
                        context.Dispose();
                    }

                    executionPlan.Dispose();
                }

                cancellation?.Dispose();
                base.Dispose(disposing);
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
            }
        }

        private static bool GetDeploymentSID(OperationContext context, bool isDependency, out SecurityIdentifier sid)
        {
            // Runs as system if dependency and user sid is not found. This logic could benefit from
            // some refactoring...
            sid = Sids.System;
            try
            {
                if (isDependency)
                {
                    // Default currently returns with the system sid.
                    return true;
                }

                if (!context.GetService<ITargetUser>(out var targetUser) || !targetUser.GetDeploymentUser(isDependency, out sid))
                {
                    Logger.TraceSource.Error($"OperationId: {context.OperationId}, deploymentId: {context.ManifestId.AsString()}, GetDeploymentSid failed");
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
            }

            return false;
        }

        private bool OpenDeploymentRecord(OperationContext context, out IStateRecord record, bool create = true, bool readOnly = false)
        {
            record = null;
            try
            {
                // Get security identifier.
                if (!GetDeploymentSID(context, false, out var sid))
                {
                    Logger.TraceSource.Error($"OperationI {context.OperationId}, GetDeploymentSid failed");
                    return false;
                }

                // Open registry key.
                if (!StateStore.OpenStore(sid.Value, create|readOnly, create, out var storeRecord))
                {
                    Logger.TraceSource.Error($"GetStateStore({sid.Value}) failed");
                    return false;
                }

                using (storeRecord)
                {
                    // Create record if specified
                    if (create)
                    {
                        record = storeRecord.GetOrCreateRecord(context.ManifestId.AsString());
                    }
                    else
                    {
                        return storeRecord.GetRecord(context.ManifestId.AsString(), readOnly, out record);
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
            }

            return false;
        }

        private bool ClearDeploymentRecord(IExecutionPlan executionPlan, OperationContext context)
        {
            try
            {
                if (!OpenDeploymentRecord(context, out var record, false, false))
                {
                    return false;
                }

                var isDetection = context.OperationType == OperationType.Detect;
                var prefix = isDetection ? "detect." : string.Empty;
                using (record)
                {
                    record.DeleteValue($"{prefix}LastErrorHRESULT");
                    record.DeleteValue($"{prefix}LastErrorDesc");
                    record.DeleteValue($"{prefix}LastStatusCode");
                    if (!isDetection)
                    {
                        record.DeleteValue("LastOperation");
                    }
                }

                if (!isDetection)
                {

                    if (!DeploymentObjectCache.GetDeploymentManifest(context.ManifestId, out var manifest))
                    {
                        Logger.TraceSource.Error($"GetDeploymentManifest({context.ManifestId}) failed");
                    }
                    else if (DeploymentManifestExtensions.GetDependencyCount(manifest) > 0)
                    {
                        foreach (var d in manifest.Dependencies.Where(d => d.AutoInstall))
                        {
                            UpgradeDependencyStructure(executionPlan, d.DeploymentManifestId.FromString(), Sids.System);
                        }
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
            }

            return false;
        }

    }
}
