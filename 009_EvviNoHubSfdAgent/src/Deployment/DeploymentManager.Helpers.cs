/*
 * Holds helper methods the deployment manager uses to decide and record what happens to app
 * deployments: pruning cached content, searching the per-SID state store, normalizing install
 * counts, scheduling deferrals, cleaning up stale queued operations and sending status
 * notifications. The state store is read as a root record whose children are named by SID, each
 * holding per-app records with fields such as InstallCount, LastDeploymentTime and
 * LastOperationId. InstallCount values are read through InstallCountFlags, so a reference count
 * and a permanent flag are packed together. The deferral helpers either suspend both the operation
 * context and its execution plan for a computed interval and return false, or return true so the
 * caller goes on. Most helpers log a failure and return instead of throwing.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Renci.SshNet;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Deployment.Cache;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Extensions;
using EvviNo.Hub.SfdAgent.Security;
using EvviNo.Hub.SfdAgent.Utils;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.Sdk.ClientPlatform.Api;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    public partial class DeploymentManager : OperationQueue, IDeploymentManager
    {
        /// <summary>
        /// Removes an app's cached content only when its reference count is zero. The cache is
        /// keyed by the content manifest id, so the deployment id is first mapped through
        /// DeploymentObjectCache. Each failed step logs and returns. isDependency only adds the
        /// parent app id (context.ManifestId) to the log prefix.
        /// </summary>
        private void DeleteAppWithNoReferenceFromCache(OperationContext context, Guid deploymentId, bool isDependency)
        {
            // When the count cannot be read, nothing is deleted, so the cache is kept rather than
            // removed on unknown state.
            if (!GetDeploymentCount(context, deploymentId, isDependency, out var deploymentCount))
            {
                Logger.TraceSource.Error($"{(isDependency ? $"ParentAppId: {context.ManifestId}, " : string.Empty)} AppId: {deploymentId} OperationId: {context.OperationId} GetDeploymentCount failed!");
                return;
            }

            // The raw count can carry flags (see UpdateInstallCount), so the zero test uses the
            // extracted reference count, while the log below prints the raw value.
            var refCount = InstallCountFlags.GetReferenceCount(deploymentCount);

            if (refCount != 0)
            {
                Logger.TraceSource.Information($"{(isDependency ? $"ParentAppId: {context.ManifestId}, " : string.Empty)} AppId: {deploymentId} OperationId: {context.OperationId} - Ignoring OPERATION_DELETE_CACHE_ON_COMPLETE flag, ref count is {deploymentCount}.");
                return;
            }

            if (!DeploymentObjectCache.GetContentManifestId(deploymentId, out Guid contentsManifestId))
            {
                Logger.TraceSource.Error($"{(isDependency ? $"ParentAppId: {context.ManifestId}, " : string.Empty)} AppId: {deploymentId} OperationId: {context.OperationId} GetContentManifestId failed!");
                return;
            }

            // The removal result is only logged; a failed removal does not reach the caller.
            bool result = this.deploymentCacheUtility.RemoveCache(contentsManifestId);
            Logger.TraceSource.Information($"{(isDependency ? $"ParentAppId: {context.ManifestId}, " : string.Empty)} AppId: {deploymentId} OperationId: {context.OperationId} - Cache deletion result: {result}");

        }
        /// <summary>
        /// Maps the deployment id to its content manifest id the same way as the cache deletion
        /// above, then applies basic permissions to that cache directory. The result is only
        /// logged.
        /// </summary>
        private void SetBasicPermissionsForCacheDir(OperationContext context, Guid deploymentId)
        {
            if (!DeploymentObjectCache.GetContentManifestId(deploymentId, out Guid contentManifestId))
            {
                Logger.TraceSource.Error($"AppId: {deploymentId} OperationId: {context.OperationId} GetContentManifestId failed!");
                return;
            }

            bool result = this.deploymentCacheUtility.SetBasicPermissionsForCache(contentManifestId);
            Logger.TraceSource.Information($"AppId: {deploymentId} OperationId: {context.OperationId} - Set cache dir basic permissions result: {result}");
        }

        /// <summary>
        /// Returns the name of the first SID-named child of the state store root (name starting
        /// with "S-") that holds a record named productCode. It returns an empty string when the
        /// store cannot be opened or nothing matches. When several SIDs match, enumeration order
        /// decides which one is returned.
        /// </summary>
        private string FindProductCodeSidStore(string productCode)
        {
            if (!StateStore.OpenRecord(out IStateRecord record))
            {
                Logger.TraceSource.Error($"Failed to open store.");
                return string.Empty;
            }

            using (record)
            {
                foreach (var sidKey in record)
                {
                    // Every enumerated child is disposed, and returning from inside the using
                    // blocks still disposes both the child and the root record.
                    using (sidKey)
                    {
                        if (sidKey.Name.StartsWith("S-") && sidKey.HasRecord(productCode))
                        {
                            return sidKey.Name;
                        }
                    }
                }
            }

            return string.Empty;
        }


        /// <summary>
        /// Looks through the other SID stores, skipping curSid and the system SID, for an appId
        /// record with a non-zero reference count, and returns the SID whose LastDeploymentTime is
        /// latest. It returns an empty string when nothing qualifies and null when an exception is
        /// caught, so callers must handle both values.
        /// </summary>
        private string FindStoreWithMostRecentMatchingAppRecord(string curSid, Guid appId)
        {
            try
            {
                var userSid = string.Empty;
                if (!StateStore.OpenRecord(out IStateRecord rootState))
                {
                    Logger.TraceSource.Error($"{appId} OpenRecord failed");
                    return userSid;
                }

                using (rootState)
                {
                    // Starting at MinValue lets the first qualifying record win even if its time
                    // cannot be parsed.
                    DateTime latestDeploymentTime = DateTime.MinValue.ToUniversalTime();
                    foreach (var sidKey in rootState)
                    {
                        using (sidKey)
                        {
                            // The "S-" prefix filters out children that are not SID stores; the
                            // app record is examined only if it opens in that SID's store.
                            if (sidKey.Name.StartsWith("S-") && !sidKey.Name.Equals(curSid) && !sidKey.Name.Equals(Sids.GetSystemSid()) && StateStore.OpenRecord(sidKey.Name, appId.AsString(), false, out IStateRecord appState))
                            {
                                using (appState)
                                {
                                    // A missing InstallCount and a zero reference count are
                                    // treated alike: the store is not a candidate.
                                    if (!appState.GetValue<uint>("InstallCount", out uint installCount) || InstallCountFlags.GetReferenceCount(installCount) == 0)
                                    {
                                        Logger.TraceSource.Information($"{appId} The record in {sidKey.Name} has no InstallCount field or is set to 0, ignore");
                                        continue;
                                    }

                                    // A missing or unparsable time is taken as MinValue, so the
                                    // record stays a candidate but loses to any record with a real
                                    // time.
                                    if (!appState.GetValue<string>("LastDeploymentTime", out var myDateStr) ||
                                        !DateTime.TryParse(myDateStr, null, System.Globalization.DateTimeStyles.AdjustToUniversal, out var sidStoreDeploymentTimeUTC))
                                    {
                                        sidStoreDeploymentTimeUTC = DateTime.MinValue.ToUniversalTime();
                                        Logger.TraceSource.Information($"{appId} Failed to read the field {"LastDeploymentTime"}" +
                                                                    $"or failed to parse time string {myDateStr}");
                                    }

                                    Logger.TraceSource.Information($"{appId} Found matching record in the state store {sidKey.Name}." +
                                                                $"DeploymentTime: {sidStoreDeploymentTimeUTC}, LatestDeploymentTime = {latestDeploymentTime}" +
                                                                $"DeploymentTime kind: {sidStoreDeploymentTimeUTC.Kind}");

                                    // Using <= 0 means equal times replace the earlier pick.
                                    // Example: A at 10:00 is taken, B at 09:00 is skipped, then C
                                    // at 10:00 replaces A, so the result is C.
                                    if (latestDeploymentTime.CompareTo(sidStoreDeploymentTimeUTC) <= 0)
                                    {
                                        latestDeploymentTime = sidStoreDeploymentTimeUTC;
                                        userSid = sidKey.Name;
                                    }
                                }
                            }
                        }
                    }
                }

                return userSid;
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error(ex);
            }

            return null;
        }

        /// <summary>
        /// Rewrites curSid's InstallCount for appId so that it holds the reference count plus only
        /// the permanent flag, if the old value had it. Other flag bits in the old value are not
        /// carried over. It returns false if the record cannot be opened, read or written, or if an
        /// exception is caught.
        /// </summary>
        private bool UpdateInstallCount(string curSid, Guid appId)
        {
            try
            {
                if (!StateStore.OpenRecord(curSid, appId.AsString(), false, out IStateRecord appState))
                {
                    Logger.TraceSource.Error($"OpenRecord failed for {appId} in state store {curSid}");
                    return false;
                }

                using (appState)
                {

                    if (!appState.GetValue<uint>("InstallCount", out uint installCount))
                    {
                        Logger.TraceSource.Information($"{appId} Failed to read InstallCount field");
                        return false;
                    }

                    var newCount = InstallCountFlags.GetReferenceCount(installCount);
                    if (InstallCountFlags.IsPermanent(installCount))
                    {
                        InstallCountFlags.SetPermanent(ref newCount);
                    }

                    if (!appState.SetValue<uint>("InstallCount", newCount))
                    {
                        Logger.TraceSource.Error("Setting install count failed");
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error($"Exception {ex}");
                return false;
            }

            return true;
        }


        /// <summary>
        /// Lets execution start only once the scheduled time has been reached. Example: scheduled
        /// 10:05:00, now 10:00:00, so the context and plan are suspended for 300000 ms and false is
        /// returned. At or after 10:05 it records the start time and returns true.
        /// </summary>
        private bool QueryCanUemAppDeferrealExecute_CanInstallNow(OperationContext context, IExecutionPlan executionPlan, DateTime currDateTime, DeploymentQueryExecDeferralStatus deferralStatus)
        {
            var scheduledExecUTC = deferralStatus.GetScheduleExecTimeUtc();
            if (scheduledExecUTC > currDateTime)
            {
                GetAppDeferralSuspendInterval(currDateTime, scheduledExecUTC, out var deferralIntervalMilliSec);
                Logger.TraceSource.Information($"QueryCanUemAppDeferrealExecute_CanInstallNow - {context.ManifestId}: Pending Query App Execution Deferral - Scheduled execution time {scheduledExecUTC.ToString("O")}, suspend for {deferralIntervalMilliSec} milliseconds from {currDateTime.ToString("O")}");
                context.Suspend(PendingState.ExecDeferred, deferralIntervalMilliSec);
                executionPlan.Suspend();
                return false;
            }

            context.ExecutionStartTime = currDateTime;
            return true;
        }

        /// <summary>
        /// Runs the deferral path when no execution start time is set or that time has passed. It
        /// counts the deferral, optionally records a description and sends a notification, then
        /// suspends and returns false. It returns true only when a start time later than
        /// currDateTime is already set.
        /// </summary>
        private async Task<bool> QueryCanUemAppDeferralExecute_IgnoredOrDeferredAsync(OperationContext context, IExecutionPlan executionPlan, DateTime currDateTime, DeploymentQueryExecDeferralStatus deferralStatus)
        {
            if (context.ExecutionStartTime.IsDefault() || context.ExecutionStartTime <= currDateTime)
            {
                if (deferralStatus.State == QueryExecDeferralState.Defer)
                {
                    // A deferral is counted only when the status was updated after the last
                    // counted time, so re-querying the same deferral does not raise the count
                    // again.
                    if (context.DeferralCurrentCountTime.IsDefault() || deferralStatus.GetStateUpdatedTimeUtc() > context.DeferralCurrentCountTime)
                    {
                        context.DeferralCurrentCount++;
                        context.DeferralCurrentCountTime = DateTime.UtcNow;
                    }
                }
                var scheduledExecUTC = deferralStatus.GetScheduleExecTimeUtc();
                GetAppDeferralSuspendInterval(currDateTime, scheduledExecUTC, out var deferralIntervalMilliSec);
                if (context.UseUemDeferral)
                {
                    // Despite its name this is a count clamped at zero. Example: limit 3 and count
                    // 1 give 2; limit 3 and count 5 give 0.
                    var hasRemainingDeferrals = context.DeferralLimit > context.DeferralCurrentCount ? context.DeferralLimit - context.DeferralCurrentCount : 0;
                    context.ExReasonCode = ExReasonCode.ExecDeferred;
                    // A schedule time equal to DateTime.MinValue gets a description without an
                    // "until" time.
                    if (scheduledExecUTC.Equals(DateTime.MinValue))
                    {
                        context.ExDescription = $"App deployment was deferred, remaining deferrals: {hasRemainingDeferrals}, deferral deadline: {context.DeferralDeadline}";
                    }
                    else
                    {
                        context.ExDescription = $"App deployment was deferred until {scheduledExecUTC.ToString("O")}, remaining deferrals: {hasRemainingDeferrals}, deferral deadline: {context.DeferralDeadline}";
                    }

                    // The context is saved before the notification, so the stored state already
                    // carries the new reason code and description.
                    context.Save();
                    await WS1NotificationCenter.NotifyExAppStatusAsync(context, ExecutionPlanEventId.DeploymentDeferralNotify, context.ManifestId, context.State, ExExecutionState.Transition).SuppressContextFlow();
                }
                Logger.TraceSource.Information($"{context.ManifestId}: Pending Query App Execution Deferral - Scheduled execution time {scheduledExecUTC.ToString("O")}, suspend for {deferralIntervalMilliSec} milliseconds from {currDateTime.ToString("O")}");
                context.Suspend(PendingState.ExecDeferred, deferralIntervalMilliSec);
                executionPlan.Suspend();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Computes how long to suspend. A schedule time that is not in the future gets the default
        /// interval. Otherwise the difference is rounded to the nearest millisecond by adding 0.5
        /// before the cast, then raised to the minimum if below it. Example: 1500.4 ms gives 1500
        /// and 1500.6 ms gives 1501.
        /// </summary>
        private void GetAppDeferralSuspendInterval(DateTime currDateTime, DateTime scheduledExecUTC, out uint deferralIntervalMilliSec)
        {
            deferralIntervalMilliSec = SfdConstants.Deployment.AppDeferralDefaultSuspendIntervalMilliSec;
            if (scheduledExecUTC > currDateTime)
            {
                deferralIntervalMilliSec = (uint)(scheduledExecUTC.Subtract(currDateTime).TotalMilliseconds + 0.5);
                if (deferralIntervalMilliSec < SfdConstants.Deployment.AppDeferralMinimumSuspendIntervalMilliSec)
                {
                    deferralIntervalMilliSec = SfdConstants.Deployment.AppDeferralMinimumSuspendIntervalMilliSec;
                }
            }
        }

        /// <summary>
        /// Reports whether deferral must stop. That happens when the count exceeds the limit
        /// outside the final grace deferral, or when the current time reaches the deadline plus the
        /// final grace period. Because &amp;&amp; binds tighter than ||, the grace-deferral
        /// exemption applies only to the count test. When it returns true it also records the
        /// execution start time.
        /// </summary>
        private bool QueryCanUemAppDeferrealExecute_HasHitLimits(OperationContext context, DateTime currDateTime, DeploymentQueryExecDeferralStatus deferralStatus)
        {
            var isFinalGraceDeferral = deferralStatus.IsFinalGraceDeferral(currDateTime);
            if (context.DeferralCurrentCount > context.DeferralLimit && !isFinalGraceDeferral ||
                currDateTime >= context.DeferralDeadline + SfdConstants.Deployment.AppDeferralFinalGracePeriodTimespan)
            {
                Logger.TraceSource.Information($"App Deferral Limits Reached. DeferralCurrentCount: {context.DeferralCurrentCount} DeferralLimit: {context.DeferralLimit} DeferralDeadline: {context.DeferralDeadline} IsFinalGraceDeferral: {isFinalGraceDeferral}");
                context.ExecutionStartTime = currDateTime;
                return true;
            }
            Logger.TraceSource.Information($"App Deferral Limits Not Reached. DeferralCurrentCount: {context.DeferralCurrentCount} DeferralLimit: {context.DeferralLimit} DeferralDeadline: {context.DeferralDeadline} IsFinalGraceDeferral: {isFinalGraceDeferral}");
            return false;
        }

        /// <summary>
        /// Returns true when deferral should not apply: SYSTEM-context runs with no active session,
        /// uninstalls, and installs carrying the ForceInstall flag.
        /// </summary>
        private bool IgnoreUemAppDeferral(OperationContext context, bool isDependency)
        {

            // If an operation is being executed under SYSTEM context, and there are no active sessions, we should ignore the deferral completely.
            SecurityIdentifier sid;
            // Short-circuiting means the SID is only inspected when GetDeploymentSID succeeded,
            // and the session check runs only for the system SID.
            if (GetDeploymentSID(context, isDependency, out sid) &&
                Sids.IsSystemSid(sid.Value) &&
                !ActiveSessionExists())
            {
                return true;
            }

            Logger.TraceSource.Verbose($"Current operation type is {context.OperationType}.");

            if (context.OperationType == OperationType.Uninstall)
            {
                Logger.TraceSource.Verbose("Uninstallation does not support app deferral.");
                return true;
            }

            if (context.OperationType == OperationType.Install && context.OperationFlags.HasFlag(OperationFlags.ForceInstall))
            {
                Logger.TraceSource.Information("ForceInstall flag set - app deferral is ignored.");
                return true;
            }

            return false;
        }

        /// <summary>
        /// Scans the queued operation contexts. Each completed operation whose state record cannot
        /// be opened is marked DeleteOnClose, and the others are checked against their record.
        /// Every context is disposed afterwards, including ones that are not completed.
        /// </summary>
        private void CleanupStaleOperations()
        {
            Logger.TraceSource.Information("Clean up stale operations in the queue.");

            // The contexts are first copied into a list, and each one is disposed as it is handled
            // in the loop.
            var operations = GetOperationContexts(false).ToList();
            foreach (var operation in operations)
            {
                if (operation.ExecutionState == ExecutionPlanState.Completed)
                {
                    var operationId = operation.OperationId;
                    var manifestId = operation.ManifestId;
                    var myUserSid = operation.UserSid;
                    // An empty UserSid is looked up in the system SID store.
                    if (string.IsNullOrEmpty(myUserSid))
                    {
                        myUserSid = Sids.GetSystemSid();
                    }

                    if (!StateStore.OpenRecord(myUserSid, manifestId.AsString(), false, out IStateRecord appRecord))
                    {
                        Logger.TraceSource.Information($"Failed to open state record {myUserSid}\\{manifestId}, set {operationId} as DeleteOnClose.");
                        operation.DeleteOnClose();
                    }
                    else
                    {
                        VerifyLastOperationAndNoOperationTime(operation, appRecord);
                        appRecord.Dispose();
                    }
                }

                operation.Dispose();
            }
        }

        /// <summary>
        /// Marks a completed operation DeleteOnClose when its app record shows it is stale. That is
        /// the case when another operation id is recorded as last, or when no last id has been
        /// recorded for over 30 minutes. Detect operations are checked against their own field,
        /// "detect.LastOperationId".
        /// </summary>
        private void VerifyLastOperationAndNoOperationTime(OperationContext context, IStateRecord appRecord)
        {
            var operationId = context.OperationId;
            var manifestId = context.ManifestId;
            var lastOperationIdRecordFieldName = context.OperationType == OperationType.Detect ? "detect.LastOperationId" : "LastOperationId";
            var lastOperationId = appRecord.GetValue<Guid>(lastOperationIdRecordFieldName, Guid.Empty);
            if (lastOperationId == Guid.Empty)
            {
                Logger.TraceSource.Error($"{manifestId} - Failed to read LastOperationId.");
                // long.MinValue is the default that signals no NoOperationTime has been stored
                // yet.
                var noOperationTime = appRecord.GetValue<long>("NoOperationTime", long.MinValue);
                if (noOperationTime == long.MinValue)
                {
                    Logger.TraceSource.Information($"Set NoOperationTime for AppId {manifestId}.");
                    // The first time no last id is found, only the time is stored as a UTC file
                    // time. A later cleanup pass compares against it.
                    appRecord.SetValue<long>("NoOperationTime", DateTime.UtcNow.ToFileTimeUtc());
                }
                else if ((DateTime.UtcNow - DateTime.FromFileTimeUtc(noOperationTime)).TotalMinutes > 30)
                {
                    Logger.TraceSource.Information($"{context.OperationId} - NoOperationTime exceeds the limit, marked as DeleteOnClose.");
                    context.DeleteOnClose();
                    // The stamp is cleared once the operation is marked, so any later check starts
                    // a new 30-minute window.
                    appRecord.DeleteValue("NoOperationTime");
                }
            }
            else if (lastOperationId != operationId)
            {
                Logger.TraceSource.Information($"{context.OperationId} - Not the last operation, marked as DeleteOnClose.");
                context.DeleteOnClose();
            }
        }

        /// <summary>
        /// Copies the plan's extended status into the context, saves it, then forwards the
        /// notification and returns its result. A null process exit code is stored as 0.
        /// </summary>
        private async Task<bool> NotifyExAppStatusAsync(IExecutionPlan executionPlan, OperationContext context, ExecutionPlanEventId eventId, Guid manifestId, uint stateCode, ExExecutionState exExecState)
        {
            context.ExReasonCode = executionPlan.ExStatus.ReasonCode;
            context.ExDescription = executionPlan.ExStatus.Description;
            context.ExTimestamp = executionPlan.ExStatus.Timestamp;
            context.ProcessExitCode = executionPlan.ExStatus.ProcessExitCode.GetValueOrDefault();
            context.Save();
            return await WS1NotificationCenter.NotifyExAppStatusAsync(context, eventId, manifestId, stateCode, exExecState).SuppressContextFlow();
        }

        /// <summary>
        /// Marks the app's deployment record as Unmanaged. When the record cannot be found, nothing
        /// is written and nothing is logged.
        /// </summary>
        private void SetAppUnmanagedFlag(OperationContext context)
        {
            if (GetDeploymentRecord(context, context.ManifestId, out IStateRecord deploymentRecord))
            {
                using (deploymentRecord)
                {
                    deploymentRecord.SetValue<bool>("Unmanaged", true);
                }
            }
        }

        /// <summary>
        /// Increments FailedUninstallAttempts while holding a named mutex. This keeps the read and
        /// write from interleaving with other holders of the same mutex, and the "Global\\" prefix
        /// gives the name machine-wide scope on Windows. A missing value counts as 0, so the first
        /// failure stores 1.
        /// </summary>
        private async Task IncrementFailedUninstallAttemptsAsync(IStateRecord deploymentRecord)
        {
            var operationMutex = new AsyncMutex("Global\\SfdOperationQueueMutex");
            await using (operationMutex)
            {
                await operationMutex.AcquireAsync(CancellationToken.None).ConfigureAwait(false);
                var failedUninstallAttempts = deploymentRecord.GetValue("FailedUninstallAttempts", 0);
                if (!deploymentRecord.SetValue("FailedUninstallAttempts", failedUninstallAttempts + 1))
                {
                    Logger.TraceSource.Error($"Failed to set FailedUninstallAttempts.");
                }
            }
        }

        /// <summary>
        /// Signals cancellation to running tasks. Any exception thrown by Cancel is logged as a
        /// warning and not rethrown, so the caller keeps going.
        /// </summary>
        private void CancelRunningTasks()
        {
            try
            {
                cancellation.Cancel();
            }
            catch (Exception closeException)
            {
                Logger.TraceSource.Warning($"Exception due to task disposal: {closeException}");
            }
        }
    }
}
