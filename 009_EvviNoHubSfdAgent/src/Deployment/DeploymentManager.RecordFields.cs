/*
 * Reads and writes the per-deployment fields kept in the state store: InstallCount, IsInstalled,
 * detect.LastOperationTime, and the AppInstallCount/AppUninstallCount/IsPatch trio. Most accessors
 * resolve a SID with GetDeploymentSID, open the record keyed by that SID and the deployment id
 * string, read or write one value, and dispose the record. Methods that take an execution plan
 * first map it to its OperationContext through operationContexts. Failures are logged and returned
 * as false rather than thrown, and the writers also catch and log exceptions.
 * OnExecutionRollbackFinalAsync closes a rollback by clearing the dependency pointer, syncing,
 * notifying once and saving the context.
 */
using System;
using System.Threading.Tasks;
using System.Security.Principal;
using System.Management;
using System.Runtime.InteropServices;
using Process = System.Diagnostics.Process;
using EvviNo.Hub.HubApi;
using EvviNo.Hub.SfdAgent;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Mdm;
using Newtonsoft.Json.Linq;
using EvviNo.Hub.SfdAgent.Common;
using System.Security.AccessControl;
using Newtonsoft.Json;
using System.Security.Cryptography;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    public partial class DeploymentManager : OperationQueue, IDeploymentManager
    {
        /// <summary>
        /// Reads the raw InstallCount for deploymentId. isDependency selects which SID
        /// GetDeploymentSID yields. The value packs a reference count together with flags, as the
        /// InstallCountFlags calls below show. count stays 0 on every failure path, and the result
        /// is GetValue's own success.
        /// </summary>
        private bool GetDeploymentCount(OperationContext context, Guid deploymentId, bool isDependency, out uint count)
        {
            count = 0;
            SecurityIdentifier deploymentSid;
            if (!GetDeploymentSID(context, isDependency, out deploymentSid))
            {
                Logger.TraceSource.Error($"OperationId: {context.OperationId}, deploymentId: {deploymentId}, GetDeploymentSid failed");
                return false;
            }

            IStateRecord deploymentRecord;
            if (!StateStore.OpenRecord(deploymentSid.Value, deploymentId.AsString(), false, out deploymentRecord))
            {
                Logger.TraceSource.Error($"GetStateStore({deploymentSid.Value}, {deploymentId}) failed");
                return false;
            }
            // The using disposes the record after the read, whether or not GetValue succeeds.
            using (deploymentRecord)
                return deploymentRecord.GetValue("InstallCount", out count);
        }

        /// <summary>
        /// Overload for the context's own deployment that opens the record through
        /// OpenDeploymentRecord instead of resolving a SID here. count is set to 0 on open failure
        /// so the out parameter is assigned before returning.
        /// </summary>
        private bool GetDeploymentCount(OperationContext context, out uint count)
        {
            Logger.TraceSource.Information($"OpenDeploymentRecord context: {context.ManifestId}");

            IStateRecord deploymentRecord;
            if (!OpenDeploymentRecord(context, out deploymentRecord, false, true))
            {
                Logger.TraceSource.Error("OpenDeploymentRecord failed!");
                count = 0;
                return false;
            }
            using (deploymentRecord)
                return deploymentRecord.GetValue("InstallCount", out count);
        }

        /// <summary>
        /// Finds the OperationContext registered for this plan and fails if the plan has none. On
        /// success the caller owns the returned record and must dispose it, as SetLastDetectionTime
        /// and SetInstallCountFlags do with using.
        /// </summary>
        private bool GetDeploymentRecord(IExecutionPlan executionPlan, Guid dmId, out IStateRecord deploymentRecord)
        {
            deploymentRecord = null;
            if (!operationContexts.TryGetValue(executionPlan, out var context))
            {
                Logger.TraceSource.Error($"No {nameof(OperationContext)} found for ExecutionPlan: {executionPlan?.GetType().Name} ");
                return false;
            }
            return GetDeploymentRecord(context, dmId, out deploymentRecord);
        }

        private bool GetDeploymentRecord(OperationContext context, Guid dmId, out IStateRecord deploymentRecord)
        {
            deploymentRecord = null;

            // The dependency flag is derived rather than passed in: any dmId other than the
            // context's ManifestId is treated as a dependency. For example, ManifestId A with dmId
            // B gives isDependency true, so the dependency SID is used.
            if (!GetDeploymentSID(context, dmId != context.ManifestId, out var deploymentSid))
            {
                Logger.TraceSource.Error($"OperationId: {context.OperationId}, deploymentId: {dmId}, GetDeploymentSid failed");
                return false;
            }

            if (!StateStore.OpenRecord(deploymentSid.Value, dmId.AsString(), false, out deploymentRecord))
            {
                Logger.TraceSource.Error($"GetStateStore({deploymentSid.Value}, {dmId}) failed");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same SID and record path as GetDeploymentCount, but reads the IsInstalled boolean;
        /// isInstalled stays false on any failure.
        /// </summary>
        private bool GetIsInstalled(OperationContext context, Guid deploymentId, bool isDependency, out bool isInstalled)
        {
            isInstalled = false;
            SecurityIdentifier deploymentSid;
            if (!GetDeploymentSID(context, isDependency, out deploymentSid))
            {
                Logger.TraceSource.Error($"OperationId: {context.OperationId}, deploymentId: {deploymentId}, GetDeploymentSid failed");
                return false;
            }

            IStateRecord deploymentRecord;
            if (!StateStore.OpenRecord(deploymentSid.Value, deploymentId.AsString(), false, out deploymentRecord))
            {
                Logger.TraceSource.Error("GetStateStore(" + deploymentSid.Value + ") failed");
                return false;
            }
            using (deploymentRecord)
                return deploymentRecord.GetValue("IsInstalled", out isInstalled);
        }

        /// <summary>
        /// Reads detect.LastOperationTime, accepting either of two stored forms; lastDetectionTime
        /// stays default(DateTime) unless one form converts.
        /// </summary>
        private bool GetLastDetectionTime(OperationContext context, Guid deploymentId, bool isDependency, out DateTime lastDetectionTime)
        {
            lastDetectionTime = default(DateTime);
            SecurityIdentifier deploymentSid;
            if (!GetDeploymentSID(context, isDependency, out deploymentSid))
            {
                Logger.TraceSource.Error($"OperationId: {context.OperationId}, deploymentId: {deploymentId}, GetDeploymentSid failed");
                return false;
            }
            IStateRecord deploymentRecord;
            if (!StateStore.OpenRecord(deploymentSid.Value, deploymentId.AsString(), false, out deploymentRecord))
            {
                Logger.TraceSource.Error("GetStateStore(" + deploymentSid.Value + ") failed");
                return false;
            }

            using (deploymentRecord)
            {
                // First tries the string form, which is what SetLastDetectionTime writes with the
                // "o" round-trip format. RoundtripKind keeps the UTC kind instead of converting to
                // local time.
                if (deploymentRecord.GetValue("detect.LastOperationTime", out string lastDetectTimeString))
                {
                    try
                    {
                        lastDetectionTime = DateTime.Parse(lastDetectTimeString, null, System.Globalization.DateTimeStyles.RoundtripKind);
                        return true;
                    }
                    catch (FormatException e)
                    {
                        Logger.TraceSource.Error($"DateTime.Parse failed for dateString {lastDetectTimeString} with exception {e}");
                    }
                }
                // Fallback to a stored Win32 file time. This branch is reached when the string
                // read fails or when its parse throws FormatException. FromFileTimeUtc throws
                // ArgumentOutOfRangeException for values outside its range, such as negatives,
                // which is logged here.
                if (deploymentRecord.GetValue("detect.LastOperationTime", out long fileTime))
                {
                    try
                    {
                        lastDetectionTime = DateTime.FromFileTimeUtc(fileTime);
                        Logger.TraceSource.Information($"Get FileTimeUtc lastDetectionTime {lastDetectionTime:O}");
                        return true;
                    }
                    catch (ArgumentOutOfRangeException e)
                    {
                        Logger.TraceSource.Error($"DateTime.FromFileTimeUtc failed for value {fileTime} with exception {e}");
                    }
                }
                // Neither form was readable or convertible, so the caller gets false and the
                // default time.
                return false;
            }
        }

        /// <summary>
        /// Stamps the current UTC time on the deployment record of dmId, resolving the context from
        /// the execution plan. Any exception is logged and reported as false.
        /// </summary>
        private bool SetLastDetectionTime(IExecutionPlan executionPlan, Guid dmId)
        {
            try
            {
                if (!GetDeploymentRecord(executionPlan, dmId, out var deploymentRecord))
                {
                    Logger.TraceSource.Error($"GetDeploymentRecord for ({dmId}) failed");
                    return false;
                }

                using (deploymentRecord)
                {
                    // Stored as an ISO 8601 round-trip string so GetLastDetectionTime can parse it
                    // back with RoundtripKind and keep the UTC kind.
                    if (!deploymentRecord.SetValue("detect.LastOperationTime", DateTime.UtcNow.ToString("o")))
                    {
                        Logger.TraceSource.Error($"Write detect.LastOperationTime ({dmId}) failed");
                        return false;
                    }
                }
                Logger.TraceSource.Information($"Write detect.LastOperationTime for ({dmId}) succeeded");
                return true;
            }
            catch (Exception e) { Logger.TraceSource.Error(e); }
            return false;
        }

        /// <summary>
        /// Maintains the AppInstallCount/AppUninstallCount pair on the record of dmId. Detect
        /// backfills missing fields from InstallCount. With update set, a successful Install or
        /// Uninstall bumps one counter and zeroes the other. Otherwise the fields are written only
        /// to create any that are missing.
        /// </summary>
        private bool WriteAppDeploymentCountFields(OperationContext context, Guid dmId, bool update = false)
        {
            try
            {
                if (!GetDeploymentRecord(context, dmId, out var deploymentRecord))
                {
                    Logger.TraceSource.Error($"{dmId} GetDeploymentRecord failed. update: {update}");
                    return false;
                }

                using (deploymentRecord)
                {
                    // doContinue stays true only when both fields already exist; each missing
                    // field is defaulted to 0 and clears it.
                    bool doContinue = true;

                    if (!deploymentRecord.GetValue("AppInstallCount", out uint appInstallCount))
                    {
                        Logger.TraceSource.Information($"{dmId} Failed to read AppInstallCount, setting to 0");
                        doContinue = false;
                        appInstallCount = 0;
                    }
                    if (!deploymentRecord.GetValue("AppUninstallCount", out uint appUninstallCount))
                    {
                        Logger.TraceSource.Information($"{dmId} Failed to read AppUninstallCount, setting to 0");
                        doContinue = false;
                        appUninstallCount = 0;
                    }

                    // opType is used only in log text; every operation type other than Detect or
                    // Install is labelled Uninstall.
                    string opType = "Uninstall";
                    if (context.OperationType == OperationType.Detect)
                        opType = "detect";
                    else if (context.OperationType == OperationType.Install)
                        opType = "Install";

                    Logger.TraceSource.Verbose($"{dmId} opType: {opType}, update: {update}");

                    bool is_patch;
                    // Detect path: InstallCount must be readable, since the backfill values are
                    // derived from its flags and reference count.
                    if (context.OperationType == OperationType.Detect)
                    {
                        if (!deploymentRecord.GetValue("InstallCount", out uint installCount))
                        {
                            Logger.TraceSource.Error($"{dmId} Read InstallCount failed");
                            return false;
                        }
                        // Even when both fields exist, a 0/0 pair on a deployment flagged both
                        // AssumeManaged and Permanent is treated as missing and gets rebuilt.
                        if ((appInstallCount == 0 && appUninstallCount == 0) &&
                            (InstallCountFlags.IsAssumeManaged(installCount) && InstallCountFlags.IsPermanent(installCount)))
                        {
                            doContinue = false;
                        }

                        if (doContinue)
                        {
                            Logger.TraceSource.Information($"{dmId} {opType} AppInstallCount & AppUninstallCount fields exist, no need to populate the fields");
                            return true;
                        }
                        else
                        {
                            // Backfill only for non-Permanent or AssumeManaged deployments. For
                            // example, reference count 2 gives 1/0 and reference count 0 gives
                            // 0/1. A Permanent deployment without AssumeManaged keeps the values
                            // as read, with missing ones 0, and they are still written below.
                            if ((InstallCountFlags.IsPermanent(installCount) == false) || InstallCountFlags.IsAssumeManaged(installCount))
                            {
                                if (InstallCountFlags.GetReferenceCount(installCount) >= 1)
                                {
                                    appInstallCount = 1;
                                    appUninstallCount = 0;

                                    Logger.TraceSource.Information($"{dmId} {opType} App was successfully installed by SFD and was not uninstalled by SFD");
                                }
                                else
                                {
                                    appInstallCount = 0;
                                    appUninstallCount = 1;

                                    Logger.TraceSource.Information($"{dmId} {opType} App was successfully uninstalled by SFD and was not installed again by SFD");
                                }
                            }
                        }
                    }
                    else if (update)
                    {
                        // Install success turns 3/0 into 4/0, and Uninstall success turns 4/0 into
                        // 0/1. For other operation types with update set, neither counter changes
                        // but the fields are still written below.
                        if (context.OperationType == OperationType.Install)
                        {
                            //Installation success - increment AppInstallCount & reset AppUninstallCount to 0
                            appInstallCount++;
                            appUninstallCount = 0;

                            Logger.TraceSource.Information($"{dmId} {opType} Installation success - increment AppInstallCount to {appInstallCount} & reset AppUninstallCount to {appUninstallCount}");
                        }
                        else if (context.OperationType == OperationType.Uninstall)
                        {
                            //Removal success - increment AppUninstallCount & reset AppInstallCount to 0
                            appUninstallCount++;
                            appInstallCount = 0;

                            Logger.TraceSource.Information($"{dmId} {opType} Removal success - increment AppUninstallCount to {appUninstallCount} & reset AppInstallCount to {appInstallCount}");
                        }
                    }
                    else if (doContinue)
                    {
                        // Neither Detect nor update, and both fields exist, so nothing is written.
                        // If either field is missing, execution falls through and stores the
                        // defaulted zeros.
                        Logger.TraceSource.Information($"{dmId} {opType} AppInstallCount & AppUninstallCount fields exist, no need to update the fields");
                        return true;
                    }

                    // Every path that reaches here writes both counters and then IsPatch. A failed
                    // later write leaves the earlier ones already stored, because there is no
                    // rollback.
                    if (!deploymentRecord.SetValue("AppInstallCount", appInstallCount))
                    {
                        Logger.TraceSource.Error($"{dmId} {opType} Write AppInstallCount failed");
                        return false;
                    }
                    if (!deploymentRecord.SetValue("AppUninstallCount", appUninstallCount))
                    {
                        Logger.TraceSource.Error($"{dmId} {opType} Write AppUninstallCount failed");
                        return false;
                    }

                    // IsPatch is refreshed from DeploymentObjectCache on every write, not only
                    // when the counters change.
                    is_patch = DeploymentObjectCache.IsPatch(dmId);
                    if (!deploymentRecord.SetValue("IsPatch", is_patch))
                    {
                        Logger.TraceSource.Error($"{dmId} {opType} Write IsPatch failed");
                        return false;
                    }
                }

                return true;
            }
            catch (Exception e) { Logger.TraceSource.Error(e); }

            return false;
        }

        /// <summary>
        /// Read-modify-write of InstallCount for dmId: the stored value is passed to
        /// flagSettingFunc, and its return value replaces it, for example x =&gt; x | someFlag. If
        /// the record cannot be resolved, false is returned without a log here, because
        /// GetDeploymentRecord already logs.
        /// </summary>
        private bool SetInstallCountFlags(IExecutionPlan executionPlan, Guid dmId, Func<uint, uint> flagSettingFunc)
        {
            try
            {
                if (!GetDeploymentRecord(executionPlan, dmId, out var deploymentRecord))
                {
                    return false;
                }

                using (deploymentRecord)
                {
                    if (!deploymentRecord.GetValue("InstallCount", out uint installCount))
                    {
                        Logger.TraceSource.Error($"Read InstallCount ({dmId}) failed");
                        return false;
                    }
                    installCount = flagSettingFunc(installCount);
                    Logger.TraceSource.Information($"Setting InstallCount to 0x{installCount:X}.");
                    if (!deploymentRecord.SetValue("InstallCount", installCount))
                    {
                        Logger.TraceSource.Error($"Write InstallCount ({dmId}) failed");
                        return false;
                    }
                }
                return true;
            }
            catch (Exception e) { Logger.TraceSource.Error(e); }

            return false;
        }

        private async Task OnExecutionRollbackFinalAsync(IExecutionPlan executionPlan, OperationContext context, ExecutionPlanEventId eventId, Guid dmId, uint state)
        {
            // Dependency text used only in the log line below, left empty when no related manifest
            // is set.
            string relatedMId = context.RelatedManifestId.IsEmpty() ? string.Empty : ("dep: " + context.RelatedManifestId.AsString(true) + ", ");
            context.Log(0, $"{context.ManifestId} - {relatedMId}status: {context.OperationStatus}, suspend: {context.SuspendState}, event: {eventId}");

            // Only when the event concerns the main manifest is the dependency pointer cleared.
            // Events for the dependency itself leave it intact.
            if (dmId == context.ManifestId && !context.RelatedManifestId.IsEmpty())
            {
                context.Log(0, $"{context.RelatedManifestId} - Clearing relatedManifestId.");
                context.RelatedManifestId = Guid.Empty;
            }

            // The plan state is synced into the context before the notification check, which reads
            // state and the context's flags.
            SyncContext(executionPlan, context, dmId, state, false);

            // At most one notification per context: the ExecDeployment notified flag is tested
            // here and set below. The flag is set even when no content manifest id is found and
            // nothing is sent, so that case is not retried.
            if (dmId == context.ManifestId && (DeploymentState.ExecDeployment.GetState(state) == State.False) &&
                !MdmNotificationFlags.HasNotifiedFlag(DeploymentState.ExecDeployment, context.NotificationFlags))
            {
                if (DeploymentObjectCache.GetContentManifestId(dmId, out Guid contentManId))
                {
                    await SendNotificationStatusAsync(context, false, contentManId).SuppressContextFlow();
                }
                context.NotificationFlags = MdmNotificationFlags.IncludeNotifiedFlag(DeploymentState.ExecDeployment, context.NotificationFlags);
            }

            // The plan state and serialized plan are persisted after the flag update, so the saved
            // context already carries the notified flag and later events skip a second
            // notification.
            context.ExecutionState = executionPlan.GetState();
            context.SetSerializedPlan(executionPlan.Serialize());
            context.Save();

            Logger.TraceSource.Information($"{context.ManifestId} - Leaving. Status: {context.OperationStatus}, Current Dependency: {context.RelatedManifestId.AsString(true)}");
        }
    }
}
