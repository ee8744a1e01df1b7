/*
 * Stores deployment manifests, content manifests and per-app policy in the agent's state store,
 * and triggers redeployment when an app's content manifest changes. Manifest XML gets one schema
 * namespace host replaced and is deserialized to validate it before anything is written.
 * Deployment manifests go through the object cache into AppManifests; content manifests are
 * encrypted to an app data folder when running as system, or written to ContentManifests
 * otherwise. Policy JSON is stored raw, then split into individual policy values section by
 * section. A content manifest refresh repoints the deployment manifest, removes the old content
 * manifest, resets the app's queue wake time and starts the deployment queue task.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Text.Json;
using Microsoft.Extensions.Logging;
using Microsoft.Win32.TaskScheduler;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Extensions;
using EvviNo.Hub.SfdAgent.Schemas;
using EvviNo.Hub.SfdAgent.Security;
using EvviNo.Hub.SfdAgent.Serialization;
using EvviNo.Hub.SfdAgent.TimeWindow.Model;
using static EvviNo.Hub.SfdAgent.Common.SfdConstants;

namespace EvviNo.Hub.SfdAgent.Deployment;

/// <summary>
/// Most public methods catch exceptions and log them to both the injected logger and the static
/// trace source. They report failure as false, or as the integer 1 where 0 means success, instead
/// of throwing.
/// </summary>
public class DeploymentStore : IDeploymentStore
{
    private readonly ILogger<DeploymentStore> logger;
    private readonly IDeploymentUtils deployment;
    private readonly IStateStore stateStore;
    private readonly IAppDataFolder appDataFolder;
    private readonly IContentManifestUtils contentManifestUtils;
    private readonly IWindowsIdentity windowsIdentity;

    /// <summary>
    /// The deployment object cache goes to a public settable property rather than a readonly field,
    /// so it can be replaced after construction.
    /// </summary>
    public DeploymentStore(
        ILogger<DeploymentStore> logger,
        IDeploymentUtils deployment,
        IStateStore stateStore,
        IDeploymentObjectCache deploymentObjectCache,
        IAppDataFolder appDataFolder,
        IContentManifestUtils contentManifestUtils,
        IWindowsIdentity windowsIdentity)
    {
        this.logger = logger;
        this.deployment = deployment;
        this.stateStore = stateStore;
        DeploymentObjectCache = deploymentObjectCache;
        this.appDataFolder = appDataFolder;
        this.contentManifestUtils = contentManifestUtils;
        this.windowsIdentity = windowsIdentity;
    }

    /// <summary>
    /// AddDeploymentManifestXml writes manifests through this cache, and RefreshContentManifestXml
    /// reads the current deployment manifest back from it.
    /// </summary>
    public IDeploymentObjectCache DeploymentObjectCache { get; set; }

    /// <summary>
    /// Read file contents and write to the specified user context. If context null, writes to device context registry.
    /// </summary>
    /// <param name="deploymentManifestFile"></param>
    /// <param name="deployAsUser"></param>
    /// <returns></returns>
    public bool AddDeploymentManifestFile(string deploymentManifestFile, string? deployAsUser = null!)
    {
        logger.LogInformation("Adding File: " + deploymentManifestFile + ", User: " + deployAsUser, deploymentManifestFile, deployAsUser);

        // Sanity checks
        if (!File.Exists(deploymentManifestFile))
        {
            logger.LogError("File {deploymentManifestFile} does not exists.", deploymentManifestFile);
            Logger.TraceSource.Error("File " + deploymentManifestFile + " does not exists.");
            return false;
        }

        // ReadAllText sits outside any try block, so an I/O or access error propagates to the
        // caller instead of returning false.
        string deploymentManifestXml = File.ReadAllText(deploymentManifestFile);
        if (string.IsNullOrEmpty(deploymentManifestXml))
        {
            logger.LogError("File {deploymentManifestFile} is empty.", deploymentManifestFile);
            Logger.TraceSource.Error("File " + deploymentManifestFile + " is empty.");
            return false;
        }

        // Whitespace-only text passes the empty check above. It is rejected later by
        // ParseDeploymentManifest, which returns null for it.
        return AddDeploymentManifestXml(deploymentManifestXml, deployAsUser);
    }

    /// <summary>
    /// Read XML string and write to the specified deploy as user context.
    /// If context is null, write to device context registry.
    /// </summary>
    /// <param name="deploymentManifestXml"></param>
    /// <param name="deployAsUser">
    /// Name of the user to deploy this manifest as.
    /// This can be "S-1-5-18" for system user or
    /// "S-1-5-80-844867891-1311721597-3140116626-2160581484-2658695410" for the device context.
    /// </param>
    /// <returns>True if managed to write to context</returns>
    public bool AddDeploymentManifestXml(string deploymentManifestXml, string? deployAsUser = null)
    {
        logger.LogInformation("Adding Xml: {deploymentManifestXml}, User: {deployAsUser}", deploymentManifestXml, deployAsUser);

        try
        {
            // The host is replaced before parsing, so both the validation below and the copy that
            // gets stored use the rewritten XML.
            deploymentManifestXml = deploymentManifestXml.Replace("www.evteto.com/schemas", "www.evvino.com/schemas");
            // Parsing serves as validation and supplies the manifest id used as the record key. A
            // null result means empty input or a deserialization error that
            // ParseDeploymentManifest has already logged.
            DeploymentManifest? dm = this.ParseDeploymentManifest(deploymentManifestXml);
            if (dm == null)
            {
                logger.LogError("ParseDeploymentManifest failed. {deploymentManifestXml}", deploymentManifestXml);
                Logger.TraceSource.Error("ParseDeploymentManifest failed");
                return false;
            }

            // The bool result of GetUserSid is not checked, so userSid may be null here. A null
            // SID is passed on with the write's second flag set to true, the same flag a system
            // SID gets.
            deployment.GetUserSid(deployAsUser, out SecurityIdentifier? userSid);

            // Upper-casing makes the record key independent of the letter case of the manifest's
            // hex digits. For example, ids ending in ab and AB open the same AppManifests record.
            string dmID = dm.Identity.Id.ToUpper();

            // The record is opened before writing so the cache can store the XML under it. If
            // opening fails, control falls through to the failure log and false.
            if (stateStore.OpenRecord(
                "AppManifests", dmID, false, true, out IStateRecord? stateRecord)
            )
            {
                using (stateRecord)
                {
                    // The second argument is true for a null SID or for any SID that IsSystemSid
                    // accepts, so both cases are written the same way. The trace line below logs
                    // only the null test, so it shows False for a system SID.
                    if (DeploymentObjectCache.WriteDeploymentManifest(userSid?.Value, userSid == null || userSid.IsSystemSid(), stateRecord, deploymentManifestXml))
                    {
                        Logger.TraceSource.Information(string.Format(
                            @"WriteDeploymentManifest({0}, {1}, {2}) succeeded.", userSid?.Value, userSid == null, dmID)
                        );
                        return true;
                    }
                }
            }

            logger.LogError("WriteDeploymentManifest({userSid}, {userSidIsNull}, {deploymentManifestId}) failed.", userSid?.Value, userSid == null, dmID);
            Logger.TraceSource.Error(string.Format(
                     @"WriteDeploymentManifest({0}, {1}, {2}) failed.", userSid?.Value, userSid == null, dmID)
            );
            return false;
        }
        catch (Exception ex)
        {
            // Any exception from parsing, SID lookup or the write is logged as critical with an
            // empty message and turned into false.
            logger.LogCritical(ex, string.Empty);
            Logger.TraceSource.Error("WriteDeploymentManifest failed. " + ex.Message);
            return false;
        }
    }

    public DeploymentManifest? ParseDeploymentManifest(string deploymentManifestXml)
    {
        // Null, empty or whitespace-only XML yields null without attempting deserialization.
        if (string.IsNullOrWhiteSpace(deploymentManifestXml))
        {
            return null;
        }

        try
        {
            // A deserialization failure is reported as null rather than thrown. The trace records
            // only the inner exception's message, so nothing follows the prefix when there is no
            // inner exception.
            return Serialization.Xml.Deserialize<DeploymentManifest>(deploymentManifestXml);
        }
        catch (Exception ex)
        {
            this.logger.LogCritical(ex, string.Empty);
            Logger.TraceSource.Error("ParseDeploymentManifest failed. " + ex.InnerException?.Message);
            return null;
        }
    }

    /// <summary>
    /// Returns 0 when the AppManifests store opens and the record keyed by the id's AsString(false)
    /// form is deleted. Every other outcome returns 1, including a thrown exception, which is
    /// logged first.
    /// </summary>
    public int DeleteDeploymentManifest(Guid deploymentManifestId)
    {
        try
        {
            // Delete manifest.
            if (stateStore.OpenStore("AppManifests", false, out IStateRecord? manifestStore))
            {
                using (manifestStore)
                {
                    if (manifestStore.DeleteRecord(deploymentManifestId.AsString(false)))
                    {
                        Logger.TraceSource.Information(
                            $@"DeleteDeploymentManifest {deploymentManifestId} succeeded."
                        );
                        return 0;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            logger.LogCritical(ex, string.Empty);
        }

        Logger.TraceSource.Error(
            $@"DeleteDeploymentManifest {deploymentManifestId} failed."
        );
        return 1;
    }

    /// <summary>
    /// Reads the file, decrypting it if possible, and hands the XML to AddContentManifestXml. A
    /// missing or empty file yields an empty string, which parsing rejects, so the result is false.
    /// </summary>
    public bool AddContentManifestFile(string contentManifestFile)
    {
        try
        {
            string contentManifestXml = this.GetContentManifestFromFile(contentManifestFile);
            return this.AddContentManifestXml(contentManifestXml);
        }
        catch (Exception ex)
        {
            this.logger.LogCritical(ex, string.Empty);
        }

        Logger.TraceSource.Error("AddContentManifest failed.");
        return false;
    }

    public bool AddContentManifestXml(string contentManifestXml)
    {
        try
        {
            // This is the same namespace host rewrite as for deployment manifests. It is applied
            // before parsing, so the encrypted or stored copy carries it too.
            contentManifestXml = contentManifestXml.Replace("www.evteto.com/schemas", "www.evvino.com/schemas");
            ContentManifest? cm = this.ParseContentManifest(contentManifestXml);
            if (cm == null)
            {
                logger.LogError("ParseContentManifest failed. {contentManifestXml}", contentManifestXml);
                Logger.TraceSource.Error("ParseContentManifest failed");
                return false;
            }

            bool success = false;
            // The upper-cased id names both the encrypted output folder and the ContentManifests
            // record, so ids that differ only in letter case map to one location.
            string cmId = cm.Identity.Id.ToUpper();

            // When running as system, the XML is encrypted to disk instead of being written to the
            // state store. Otherwise it is staged in the ContentManifests record under the
            // ContentManifestXML value.
            if (this.windowsIdentity.IsRunningAsSystem())
            {
                Logger.TraceSource.Information("Current user is system, encrypt CM data.");
                string userSpecificFolder = this.appDataFolder.GetPath(SfdConstants.Folder.ContentManifest);
                // EnsureFolder runs first, so the content manifest folder is in place before
                // EncryptCMData writes to the subfolder named after cmId.
                this.appDataFolder.EnsureFolder(userSpecificFolder, true);
                var outputFolder = Path.Combine(userSpecificFolder, cmId);
                success = this.contentManifestUtils.EncryptCMData(contentManifestXml, outputFolder);
            }
            else
            {
                Logger.TraceSource.Information("Current user is not system, stage CM data to registry.");
                if (this.stateStore.OpenRecord("ContentManifests", cmId, false, true, out IStateRecord? stateRecord))
                {
                    using (stateRecord)
                    {
                        // Here success reflects only whether SetValue stored the XML.
                        success = stateRecord.SetValue<string>(
                            "ContentManifestXML", contentManifestXml
                        );
                    }
                }
                else
                {
                    Logger.TraceSource.Error("Failed to open ContentManifests\\" + cmId);
                    success = false;
                }
            }

            Logger.TraceSource.Information("AddContentManifest " + (success ? "succeeded" : "failed") + ".");
            return success;
        }
        catch (Exception ex)
        {
            // Exceptions from parsing, folder work, encryption or the store write are logged and
            // end in the shared false return below.
            this.logger.LogCritical(ex, string.Empty);
        }

        Logger.TraceSource.Error("AddContentManifest failed.");
        return false;
    }

    public ContentManifest? ParseContentManifest(string contentManifestXml)
    {
        if (string.IsNullOrWhiteSpace(contentManifestXml))
        {
            return null;
        }

        try
        {
            // Unlike ParseDeploymentManifest, the trace here records the outer exception's
            // message.
            return Serialization.Xml.Deserialize<ContentManifest>(contentManifestXml);
        }
        catch (Exception ex)
        {
            this.logger.LogCritical(ex, string.Empty);
            Logger.TraceSource.Error("ParseContentManifest failed. " + ex.Message);
            return null;
        }
    }

    /// <summary>
    /// Returns 0 on successful deletion and 1 otherwise. The key comes from interpolation, which
    /// wraps the Guid's default lowercase hyphenated form in braces, e.g.
    /// {0f8fad5b-d9cb-469f-a165-70867728950e}.
    /// </summary>
    public int DeleteContentManifest(Guid contentManifestId)
    {
        try
        {
            // Delete manifest.
            if (stateStore.OpenStore("ContentManifests", false, out IStateRecord? manifestStore))
            {
                using (manifestStore)
                {
                    if (manifestStore.DeleteRecord($@"{{{contentManifestId}}}"))
                    {
                        Logger.TraceSource.Information($@"Content {contentManifestId} deletion succeeded.");
                        return 0;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            logger.LogCritical(ex, string.Empty);
        }

        Logger.TraceSource.Error($@"Content {contentManifestId} deletion failed.");
        return 1;
    }

    /// <summary>
    /// Returns 0 on success and 1 on failure. The raw JSON is stored first in the Policy store
    /// under the app id, then parsed and broken into individual policy values. A missing or empty
    /// file fails before anything is touched.
    /// </summary>
    public int AddPolicy(Guid dmId, string policyFile)
    {
        // Sanity checks
        if (!File.Exists(policyFile))
        {
            logger.LogError("File {PolicyFile} does not exists.", policyFile);
            Logger.TraceSource.Error("File " + policyFile + " does not exists.");
            return 1;
        }

        try
        {
            string policyJson = File.ReadAllText(policyFile);
            if (string.IsNullOrEmpty(policyJson))
            {
                logger.LogError("File {PolicyFile} is empty.", policyFile);
                Logger.TraceSource.Information("File " + policyFile + " is empty.");
                return 1;
            }

            // The old Policy record for the app is deleted before the new JSON is written. With
            // Guid.Empty no deletion is attempted. DeletePolicy's result is ignored, so an add
            // with nothing to delete still proceeds.
            if (dmId != Guid.Empty)
            {
                this.DeletePolicy(dmId);
            }

            // If the record can't be opened, the raw JSON is not stored, yet parsing and
            // population below still run and can return 0.
            if (this.stateStore.OpenRecord("Policy", dmId.AsString(false), false, true, out IStateRecord? stateRecord))
            {
                using (stateRecord)
                {
                    if (!stateRecord.SetValue<string>("PolicyJson", policyJson))
                    {
                        logger.LogError("Failed to add policy for app {DmId}.", dmId);
                        Logger.TraceSource.Error("Failed to add policy for app " + dmId.AsString(false) + ".");
                        return 1;
                    }
                }
            }

            // A null deserialization result, or a policy without a Policies section, counts as
            // success in PopulatePolicyValues, so the method returns 0.
            PolicyObject? policy = Json.Deserialize<PolicyObject>(policyJson);
            return this.PopulatePolicyValues(policy, dmId) ? 0 : 1;
        }
        catch (Exception ex)
        {
            logger.LogCritical(ex, string.Empty);
            Logger.TraceSource.Error("Failed to add policy for app " + dmId.AsString(false) + ". " + ex.Message);
            return 1;
        }
    }

    /// <summary>
    /// Returns 0 when the Policy record keyed by the id's AsString(false) form is deleted. Every
    /// other outcome returns 1, including a thrown exception, which is logged first.
    /// </summary>
    public int DeletePolicy(Guid dmId)
    {
        try
        {
            // Delete manifest.
            if (stateStore.OpenStore("Policy", false, out IStateRecord? manifestStore))
            {
                using (manifestStore)
                {
                    if (manifestStore.DeleteRecord(dmId.AsString(false)))
                    {
                        Logger.TraceSource.Information($"Policy deletion {dmId.AsString(false)} succeeded.");
                        return 0;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            logger.LogCritical(ex, string.Empty);
        }

        Logger.TraceSource.Error($"Policy deletion {dmId.AsString(false)} failed.");
        return 1;
    }

    /// <summary>
    /// The source file is deleted after the refresh whether or not it succeeded, as long as nothing
    /// threw. An exception before the delete leaves the file in place and returns false.
    /// </summary>
    public bool RefreshContentManifestFile(Guid dmId, string contentManifestFile)
    {
        Logger.TraceSource.Information($"Refreshing content manifest for appid: {dmId.ToString().ToUpper()} and content manifest file: {contentManifestFile}");

        try
        {
            string contentManifestXml = this.GetContentManifestFromFile(contentManifestFile);
            bool success = RefreshContentManifestXml(dmId, contentManifestXml);
            File.Delete(contentManifestFile);
            return success;
        }
        catch (Exception ex)
        {
            logger.LogCritical(ex, "Failed to refresh content manifest file");
            return false;
        }
    }

    /// <summary>
    /// Refresh/replace content manifest Xml and update deployment manifest if required.
    /// Update content manifest id in deployment manifest Xml, rerun Sfd deployment if cm content id is changed.
    /// </summary>
    public bool RefreshContentManifestXml(Guid dmId, string contentManifestXml)
    {
        // The null-conditional Replace lets null XML through to parsing, which returns null and
        // ends the refresh with false.
        contentManifestXml = contentManifestXml?.Replace("www.evteto.com/schemas", "www.evvino.com/schemas")!;
        var cm = this.ParseContentManifest(contentManifestXml);
        if (cm is null)
        {
            logger.LogError($"Failed to parse content manifest Xml {contentManifestXml} for app {dmId}.");
            return false;
        }

        // The new content manifest is stored before the deployment manifest is pointed at it. A
        // failure here leaves the deployment manifest unchanged.
        if (!this.AddContentManifestXml(contentManifestXml))
        {
            logger.LogError($"Failed to add new content manifest Xml for app {dmId}.");
            return false;
        }

        // The current deployment manifest comes from the object cache, not from the AppManifests
        // record updated below.
        if (!DeploymentObjectCache.GetDeploymentManifest(dmId, out DeploymentManifest? deploymentManifest))
        {
            logger.LogError($"Failed to get deployment manifest for app {dmId}.");
            return false;
        }

        // Ids are compared as exact strings, so the same Guid in different letter case counts as a
        // change. When they are equal, only the queue is reset and run, so the newly stored
        // content is acted on.
        if (deploymentManifest.ContentManifest.Id == cm.Identity.Id)
        {
            logger.LogInformation($"Not updating content manifest as {cm.Identity.Id} already exists in deployment manifest for app {dmId}.");
            RunDeployQueue(dmId);
            return true;
        }

        // If the old id isn't a valid Guid, the error is logged but the refresh continues. oldCmId
        // is then Guid.Empty, so no old content manifest is deleted later.
        if (!Guid.TryParse(deploymentManifest.ContentManifest.Id, out Guid oldCmId))
        {
            logger.LogError($"Failed to parse old content manifest id as Guid {deploymentManifest.ContentManifest.Id} for app {dmId}.");
        }

        // The in-memory manifest is changed and then serialized in full back into the AppManifests
        // record keyed by dmId.ToString(), the lowercase hyphenated form without braces. If that
        // record can't be opened, the XML is not rewritten, but the old content manifest is still
        // deleted and the queue still runs.
        deploymentManifest.ContentManifest.Id = cm.Identity.Id;

        // Update content manifest Id in deployment manifest
        if (this.stateStore.OpenRecord("AppManifests", dmId.ToString(), false, false, out var stateRecord))
        {
            using (stateRecord)
            {
                if (!stateRecord.SetValue<string>("DeploymentManifestXML", Serialization.Xml.Serialize(deploymentManifest)))
                {
                    logger.LogError($"Failed to update content manifest id in DeploymentManifestXML for app {dmId}.");
                    return false;
                }
            }
        }

        // The old content manifest is deleted only after the deployment manifest has been
        // repointed. A failed rewrite returns earlier, so the stored manifest never references a
        // deleted entry.
        if (oldCmId != Guid.Empty)
        {
            DeleteContentManifest(oldCmId);
        }

        RunDeployQueue(dmId);
        return true;
    }

    /// <summary>
    /// Starts the deployment queue task only after ResetWakeTime succeeds. If the app has no queue
    /// entry with a wake time, the task is not started and the method just returns.
    /// </summary>
    private void RunDeployQueue(Guid dmId)
    {
        if (!this.ResetWakeTime(dmId))
        {
            logger.LogError($"Failed to reset WakeTime for app {dmId}, continue with default WakeTime.");
            return;
        }

        // run deployment-queue task to refresh cm and install/update applications
        var task = TaskService.Instance.GetTask(SfdConstants.Tasks.DeploymentQueuePath);
        if (task is not null)
        {
            this.logger.LogInformation($"Running {SfdConstants.Tasks.DeploymentQueuePath} task for app {dmId}.");
            _ = task.Run();
        }
    }

    /// <summary>
    /// This method will reset WakeTime back to UtcNow for this application if existing in SFD Queue.
    /// As a result, the applications will be refreshed and installed/updated ASAP during the SFD work cycle.
    /// </summary>
    private bool ResetWakeTime(Guid dmId)
    {
        Logger.TraceSource.Information($"Reseting WakeTime for app {dmId.ToString().ToUpper()}.");
        // Returns false without changing anything when the Queue store can't be opened, doesn't
        // exist, or has no entry for this app with a non-default WakeTime.
        if (!this.stateStore.OpenStore("Queue", false, true, out IStateRecord? queueStore))
        {
            logger.LogError($"Failed to load SFD queue for app {dmId}.");
            return false;
        }

        using (queueStore)
        {
            if (!queueStore.Exists())
            {
                logger.LogInformation($"No records found in the SFD queue for app {dmId}.");
                return false;
            }

            // Records are turned into operation contexts lazily, and the first one whose
            // ManifestId matches and whose WakeTime is set is taken. Entries for this app with a
            // default WakeTime are skipped. The chosen context is disposed at the end of the using
            // block.
            using (
                OperationContext context = queueStore.GetRecords(false)
                .Select(OperationContext.FromRecord)
                .FirstOrDefault(context => context.ManifestId == dmId && !context.WakeTime.IsDefault())!
            )
            {
                if (context is not null)
                {
                    context.WakeTime = DateTime.UtcNow;
                    logger.LogInformation($"Reset wake time for {dmId} to {context.WakeTime}.");
                    Logger.TraceSource.Information($"Reset wake time for {dmId.ToString().ToUpper()} to {context.WakeTime}.");
                    return true;
                }

                logger.LogInformation($"Deployment Manifest {dmId} not found or does not have wake time.");
                return false;
            }
        }
    }

    /// <summary>
    /// Parses different fields from Json and returns boolean indicating success/failure
    /// </summary>
    /// <returns>True if no required field is missing</returns>
    private bool PopulatePolicyValues(PolicyObject? policy, Guid id)
    {
        // A missing policy object or Policies section is success. Sections are applied in a fixed
        // order and processing stops at the first failure. Values already written by earlier
        // sections stay in place.
        if (policy is null || policy.Policies is null)
        {
            return true;
        }

        if (!PopulateRestartOptions(policy.Policies.RestartOptions))
        {
            logger.LogError("PopulateRestartOptions failed.");
            return false;
        }

        if (!PopulateAppInstallDeferral(policy.Policies.AppInstallDeferral))
        {
            logger.LogError("PopulateAppInstallDeferral failed.");
            return false;
        }

        if (!PopulateKeepAppOptions(policy.Policies.KeepAppOptions))
        {
            logger.LogError("PopulateKeepAppOptions failed.");
            return false;
        }

        if (!this.PopulateEnterpriseWipeOptions(policy.Policies.EnterpriseWipeOptions))
        {
            logger.LogError("PopulateEnterpriseWipeOptions failed.");
            return false;
        }

        // Schedules are the only section keyed by the id passed to AddPolicy. The other per-app
        // sections take the app id from their own AppId field, and the enterprise wipe options use
        // Guid.Empty.
        if (!this.PopulateSchedules(policy.Policies.Schedules, id))
        {
            logger.LogError("PopulateSchedules failed.");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Only the first entry of the list is applied and any further entries are ignored. Its AppId
    /// must parse as a Guid and DelayAfter must be non-empty, while SystemPromptTimeout is written
    /// only when present.
    /// </summary>
    private bool PopulateRestartOptions(IList<RestartOptions>? restartOptions)
    {
        if (restartOptions is null || restartOptions.Count == 0)
        {
            return true;
        }

        RestartOptions restartOption = restartOptions[0];
        if (!Guid.TryParse(restartOption.AppId, out Guid dmId))
        {
            logger.LogError("RestartOptions AppId is null or not a valid GUID: {AppId}.", restartOption.AppId ?? "null");
            return false;
        }

        if (string.IsNullOrEmpty(restartOption.DelayAfter))
        {
            logger.LogError("RestartOptionsDelayAfter is null.");
            return false;
        }

        if (!this.stateStore.SetPolicyValue<string>("RestartOptions.DelayAfter", dmId, restartOption.DelayAfter))
        {
            logger.LogError("Failed to set RestartOptionsDelayAfter policy value.");
            return false;
        }

        if (restartOption.SystemPromptTimeout.HasValue &&
            !this.stateStore.SetPolicyValue<uint?>("RestartOptions.SystemPromptTimeout", dmId, restartOption.SystemPromptTimeout))
        {
            logger.LogError("Failed to set RestartOptionsSystemPromptTimeout policy value.");
            return false;
        }

        return true;
    }

    private bool PopulateAppInstallDeferral(IList<AppInstallDeferral>? appInstallDeferral)
    {
        if (appInstallDeferral is null || appInstallDeferral.Count == 0)
        {
            return true;
        }

        // Only the first deferral entry is used, and its values are keyed by its own AppId.
        AppInstallDeferral deferral = appInstallDeferral[0];
        if (!Guid.TryParse(deferral.AppId, out Guid dmId))
        {
            logger.LogError("AppInstallDeferral AppId is null or not a valid GUID: {AppId}.", deferral.AppId ?? "null");
            return false;
        }

        // UEM-specific options
        if (deferral.UseUemDeferral == true) 
        {
            logger.LogInformation("Parsing Native UEM App Deferral JSON.");

            // The flag is stored before the duration is checked. A missing
            // MaxDeferralDurationInDays therefore returns false with UseUemDeferral already set to
            // true.
            if (!this.stateStore.SetPolicyValue<bool>("AppDeferrals.UseUemDeferral", dmId, true))
            {
                logger.LogError("Failed to set AppDeferralsUseUemDeferral policy value.");
                return false;
            }

            if (!deferral.MaxDeferralDurationInDays.HasValue)
            {
                logger.LogError("AppDeferralsMaxDeferralDurationInDays is null.");
                return false;
            }

            if (!this.stateStore.SetPolicyValue<int?>("AppDeferrals.MaxDeferralDurationInDays", dmId, deferral.MaxDeferralDurationInDays))
            {
                logger.LogError("Failed to set AppDeferralsMaxDeferralDurationInDays policy value.");
                return false;
            }

            if (deferral.MaxDeferrals.HasValue && 
                !this.stateStore.SetPolicyValue<int?>("AppDeferrals.MaxDeferralCount", dmId, deferral.MaxDeferrals))
            {
                logger.LogError("Failed to set AppDeferralsMaxDeferralCount policy value.");
                return false;
            }

            // Header and message are written as a pair only when both are non-empty. If just one
            // is given, neither is stored and the method still succeeds.
            if (!string.IsNullOrEmpty(deferral.DeferralHeader) &&
                !string.IsNullOrEmpty(deferral.DeferralMessage))
            {
                if (!this.stateStore.SetPolicyValue<string>("AppDeferrals.DeferralHeader", dmId, deferral.DeferralHeader))
                {
                    logger.LogError("Failed to set AppDeferralsDeferralHeader policy value.");
                    return false;
                }
                if (!this.stateStore.SetPolicyValue<string>("AppDeferrals.DeferralMessage", dmId, deferral.DeferralMessage))
                {
                    logger.LogError("Failed to set AppDeferralsDeferralMessage policy value.");
                    return false;
                }
            }
        } 
        // PSADT-specific options
        else 
        {
            logger.LogInformation("Parsing PSADT App Deferral JSON.");

            // Both Interval and ExitCodes are required in this branch. Interval is written before
            // ExitCodes is checked, so a missing ExitCodes fails after Interval is stored.
            if (!deferral.Interval.HasValue)
            {
                logger.LogError("AppDeferralsInterval is null.");
                return false;
            }

            if (!this.stateStore.SetPolicyValue<int?>("AppDeferrals.Interval", dmId, deferral.Interval))
            {
                logger.LogError("Failed to set AppDeferralsInterval policy value.");
                return false;
            }

            if (deferral.ExitCodes is null)
            {
                logger.LogError("AppDeferralsExitCodes is null.");
                return false;
            }

            // The policy value is a string, so ExitCodes are stored as the JSON text that
            // System.Text.Json produces for them.
            if (!this.stateStore.SetPolicyValue<string>("AppDeferrals.ExitCodes", dmId, JsonSerializer.Serialize(deferral.ExitCodes)))
            {
                logger.LogError("Failed to set AppDeferralsExitCodes policy value.");
                return false;
            }
        }

        return true;
    }

    private bool PopulateKeepAppOptions(KeepAppOptions? keepAppOptions)
    {
        if (keepAppOptions is null)
        {
            return true;
        }

        // Requires a valid AppId and at least one of the two keep flags. Each flag is then written
        // only when it has a value.
        if (!Guid.TryParse(keepAppOptions.AppId, out Guid dmId))
        {
            logger.LogError("KeepAppOptions AppId is null or not a valid GUID: {AppId}.", keepAppOptions.AppId ?? "null");
            return false;
        }

        if (!keepAppOptions.KeepAppOnEnterpriseWipe.HasValue && 
            !keepAppOptions.KeepAppOnUnassignment.HasValue)
        {
            logger.LogError("At least one of KeepAppOnEnterpriseWipe or KeepAppOnUnassignment must be specified.");
            return false;
        }

        if (keepAppOptions.KeepAppOnEnterpriseWipe.HasValue && 
            !this.stateStore.SetPolicyValue<bool?>("KeepApp.KeepOnEnterpriseWipe", dmId, keepAppOptions.KeepAppOnEnterpriseWipe))
        {
            logger.LogError("Failed to set KeepAppOnEnterpriseWipe policy value.");
            return false;
        }

        if (keepAppOptions.KeepAppOnUnassignment.HasValue && 
            !this.stateStore.SetPolicyValue<bool?>("KeepApp.KeepOnUnassignment", dmId, keepAppOptions.KeepAppOnUnassignment))
        {
            logger.LogError("Failed to set KeepAppOnUnassignment policy value.");
            return false;
        }

        return true;
    }

    private bool PopulateEnterpriseWipeOptions(EnterpriseWipeOptions? enterpriseWipeOptions)
    {
        if (enterpriseWipeOptions is null)
        {
            return true;
        }

        // These options are stored under Guid.Empty rather than under an app id. KeepApp is
        // written before KeepAppData is checked, so a missing KeepAppData returns false after
        // KeepApp has been stored.
        if (!enterpriseWipeOptions.KeepApp.HasValue)
        {
            this.logger.LogError("EnterpriseWipeOptions is missing KeepApp value.");
            return false;
        }

        if (!this.stateStore.SetPolicyValue<bool?>(SfdConstants.PolicyNames.KeepApps, Guid.Empty, enterpriseWipeOptions.KeepApp))
        {
            this.logger.LogError("Failed to set KeepApps policy value.");
            return false;
        }

        if (!enterpriseWipeOptions.KeepAppData.HasValue)
        {
            this.logger.LogError("EnterpriseWipeOptions is missing KeepAppData value.");
            return false;
        }

        if (!this.stateStore.SetPolicyValue<bool?>(SfdConstants.PolicyNames.KeepAppData, Guid.Empty, enterpriseWipeOptions.KeepAppData))
        {
            this.logger.LogError("Failed to set KeepAppData policy value.");
            return false;
        }

        return true;
    }

    private bool PopulateSchedules(IReadOnlyList<Schedule>? schedules, Guid id)
    {
        if (schedules is null || schedules.Count == 0)
        {
            return true;
        }

        // The whole list is stored as one JSON string under the Schedules name. For example, two
        // schedules become a single two-element JSON array.
        string scheduleJson = JsonSerializer.Serialize(schedules);
        
        Logger.TraceSource.Information($"Serialized Schedules JSON: {scheduleJson}");

        if (!this.stateStore.SetPolicyValue<string>("Schedules", id, scheduleJson))
        {
            logger.LogError("Failed to set Schedules policy value.");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Retrieves content manifest from a file.
    /// Decrypted content manifest from file if content is encrypted, otherwise directly read from file.
    /// </summary>
    /// <returns> content manifest if it can be retreived from file, otherwise an empty string </returns>
    private string GetContentManifestFromFile(string contentManifestFile)
    {
        string contentManifestXml = string.Empty;
        if (!File.Exists(contentManifestFile))
        {
            logger.LogError("File {ContentManifestFile} does not exist.", contentManifestFile);
            Logger.TraceSource.Error("File " + contentManifestFile + " does not exist.");
            return string.Empty;
        }

        // Decryption is tried first, and a failure is taken to mean the file is plain text, which
        // is then read directly. An empty plain file is logged but still returned as an empty
        // string, which later parsing rejects.
        if (!this.contentManifestUtils.DecryptCMFile(contentManifestFile, out contentManifestXml))
        {
            logger.LogWarning("Failed to decrypt CM file {ContentManifestFile}, treat it as unencrypted.", contentManifestFile);
            contentManifestXml = File.ReadAllText(contentManifestFile);
            if (string.IsNullOrEmpty(contentManifestXml))
            {
                logger.LogError("File {ContentManifestFile} is empty.", contentManifestFile);
                Logger.TraceSource.Error("File " + contentManifestFile + " is empty.");
            }
        }
        return contentManifestXml;
    }
}
