/*
 * Persists the outcome of app deployment operations into per-user state records and reports it
 * outward. WriteDeploymentRecordAsync is the main path: it saves the operation log to disk, then
 * updates the app's record and each dependency's record with status, error, operation and timing
 * fields. Detection runs store their results under a "detect." prefix, so they sit beside install
 * or uninstall results rather than replacing them. WriteDeploymentRecordField marks the running
 * operation, and the completion branch of WriteDeploymentRecordAsync clears that mark. The
 * remaining methods send an MDM status alert and pass the names of apps finished on reboot to the
 * reboot component. Every method except WriteDeploymentRecord catches exceptions, logs them and
 * returns false.
 */
namespace EvviNo.Hub.SfdAgent.Deployment
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Linq;
  using System.Security.Principal;
  using System.Threading.Tasks;

  using Common;
  using Diagnostics;
  using Configuration;
  using Mdm;

  using EvviNo.Hub.HubApi.Apps;

  public partial class DeploymentManager : OperationQueue, IDeploymentManager
  {
    /// <summary>
    /// Only the RunningOperationId field is written, and only when OperationId is non-empty; any
    /// other fieldName, or an empty OperationId, just opens and closes the record and returns true.
    /// </summary>
    private bool WriteDeploymentRecordField(OperationContext context, string fieldName, bool isDependency)
    {
      try
      {
        Logger.TraceSource.Information($"AppId: {context.ManifestId} OperationId: {context.OperationId} - Writing field: {fieldName}, isDependency: {isDependency}");
        // isDependency is passed through to GetDeploymentSID, which chooses whose record store is
        // used.
        if (!GetDeploymentSID(context, isDependency, out SecurityIdentifier targetUserSid))
        {
          Logger.TraceSource.Error($"GetDeploymentSID({fieldName}) failed");
          return false;
        }

        // A non-empty RelatedManifestId takes precedence, so the marker lands in the related app's
        // record instead of this manifest's.
        Guid appId = context.ManifestId;
        if (!context.RelatedManifestId.IsEmpty())
        {
          appId = context.RelatedManifestId;
        }

        if (!StateStore.OpenRecord(targetUserSid.Value, appId.AsString(), false, out IStateRecord targetDeploymentRecord))
        {
          Logger.TraceSource.Warning($"GetDeploymentRecord({fieldName}) failed for app ({appId}), sid ({targetUserSid.Value})");
          return false;
        }

        // Disposing the record releases it even on the early return inside the block.
        using (targetDeploymentRecord)
        {
          if (fieldName == SfdConstants.Deployment.RunningOperationId && !context.OperationId.IsEmpty())
          {
            if (!targetDeploymentRecord.SetValue(SfdConstants.Deployment.RunningOperationId, context.OperationId))
            {
              Logger.TraceSource.Error("Write RunningOperationId failed!");
              return false;
            }
          }
        }

        return true;
      }
      catch (Exception ex)
      {
        Logger.TraceSource.Error(ex);
      }

      return false;
    }

    /// <summary>
    /// The disk log is written first, then the main app record, then dependency records. Failures
    /// on required main-record fields return false, while failures on optional fields and on any
    /// dependency field are only logged.
    /// </summary>
    private async Task<bool> WriteDeploymentRecordAsync(OperationContext context)
    {
      try
      {
        bool detectionOperation = context.OperationType == OperationType.Detect;
        // Every status, error and operation-id key below is built with this prefix, so for example
        // LastStatusCode becomes "detect.LastStatusCode" for a detection run.
        string prefix = detectionOperation ? "detect." : string.Empty;
        Logger.TraceSource.Information($"Updating deployment record for operation type {context.OperationType} with prefix: [{prefix}]");
        if (!detectionOperation)
        {
          // The folder path is the AppInstallStatus folder path with the manifest id string
          // appended, and the folder is created on first use.
          string logFileDir = AppDataFolder.GetPathStatic(SfdConstants.Folder.AppInstallStatus) + context.ManifestId.ToString();
          if (!Directory.Exists(logFileDir))
          {
              Directory.CreateDirectory(logFileDir);
          }
          // The name combines the first eight characters of the manifest Guid string with the
          // local time to the second. Each run gets its own file, but two writes for one app
          // within the same second share a name and the later one replaces the earlier.
          string logFileName = $"{prefix}{SfdConstants.Deployment.LastDeploymentLog}-{context.ManifestId.ToString().Substring(0, 8)}-{DateTime.Now:yyyyMMddHHmmss}.log";
          File.WriteAllText(Path.Combine(logFileDir, logFileName), context.GetLog());
        }

        if (!OpenDeploymentRecord(context, out IStateRecord targetDeploymentRecord, true))
        {
          Logger.TraceSource.Error($"AppId: {context.ManifestId} OperationId: {context.OperationId} - OpenDeploymentRecord failed");
          return false;
        }

        using (targetDeploymentRecord)
        {
          // Here the count fields are written with false for the main app. WriteDeploymentRecord
          // calls the same method with true.
          WriteAppDeploymentCountFields(context, context.ManifestId, false);
          DeploymentStatus deployStatus = context.OperationStatus.ToDeploymentStatus(false, out string statusDescription);

          // Failed uninstall detected
          if(deployStatus.DeploymentState == DeploymentStateType.DeploymentFailed && context.OperationType == OperationType.Uninstall)
          {
            Logger.TraceSource.Information($"App {context.ManifestId} uninstall failed, incrementing the number of FailedUninstallAttempts.");
            await IncrementFailedUninstallAttemptsAsync(targetDeploymentRecord).ConfigureAwait(false);
          }

          if (context.OperationType == OperationType.Uninstall || (context.OperationType == OperationType.Install))
          {
            // Archive cleanup and the latest-version flag need both conditions: either a succeeded
            // status or a Completed plan, and a mapped Succeeded state. Their failures are logged
            // but do not stop the record update.
            if (OperationStatusExtensionsCommon.IsSucceeded(context.OperationStatus) || context.ExecutionState == ExecutionPlanState.Completed)
            {
              if (deployStatus.DeploymentState == DeploymentStateType.Succeeded)
              {
                if (!DeleteOutdatedArchiveRecord(context, targetDeploymentRecord))
                  Logger.TraceSource.Error($"Failed to delete outdated archive record: {context.ManifestId}");

                if (!WriteDeploymentIsLatestDeployedVersion(context, targetDeploymentRecord))
                  Logger.TraceSource.Error($"Failed to write IsLatestDeployedVersion flag for app: {context.ManifestId}");
              }
            }
          }

          // The log is stored in the record as well as on disk, and failing to write it aborts the
          // whole update.
          if (!targetDeploymentRecord.SetValue($"{prefix}{SfdConstants.Deployment.LastDeploymentLog}", context.GetLog()))
          {
            Logger.TraceSource.Error($"AppId: {context.ManifestId} OperationId: {context.OperationId} - Write LastDeploymentLog failed");
            return false;
          }

          // A None status deletes the old code, so the record is not left holding a code from an
          // earlier operation.
          if (context.OperationStatus != OperationStatus.None)
          {
            if (!targetDeploymentRecord.SetValue($"{prefix}{SfdConstants.Deployment.LastStatusCode}", context.OperationStatus))
            {
              Logger.TraceSource.Error($"AppId: {context.ManifestId} OperationId: {context.OperationId} - Write LastStatusCode failed.");
              return false;
            }
          }
          else
          {
            targetDeploymentRecord.DeleteValue($"{prefix}{SfdConstants.Deployment.LastStatusCode}");
          }

          // An empty description deletes the stored one for the same reason.
          if (!string.IsNullOrEmpty(context.LastErrorDesc))
          {
            if (!targetDeploymentRecord.SetValue($"{prefix}{SfdConstants.Deployment.LastErrorDesc}", context.LastErrorDesc))
            {
              Logger.TraceSource.Error($"AppId: {context.ManifestId} OperationId: {context.OperationId} - Write LastErrorDesc failed");
            }
          }
          else
          {
            targetDeploymentRecord.DeleteValue($"{prefix}{SfdConstants.Deployment.LastErrorDesc}");
          }

          // The HRESULT is written on every run, and a failed write is only logged.
          if (!targetDeploymentRecord.SetValue($"{prefix}LastErrorHRESULT", context.LastError))
          {
            Logger.TraceSource.Error($"AppId: {context.ManifestId} OperationId: {context.OperationId} - Write LastErrorHRESULT failed");
          }

          // Detection runs and undefined enum values skip this block, so LastOperation and
          // LastDeploymentTime reflect only real install or uninstall style operations. The time
          // is UTC in round-trip "o" format.
          if (!detectionOperation && Enum.IsDefined(typeof(OperationType), context.OperationType))
          {
            if (!targetDeploymentRecord.SetValue(SfdConstants.Deployment.LastOperation, (int)context.OperationType))
            {
              Logger.TraceSource.Error($"AppId: {context.ManifestId} OperationId: {context.OperationId} - Write LastOperation failed");
              return false;
            }

            if (!targetDeploymentRecord.SetValue(SfdConstants.Deployment.LastDeploymentTime, DateTime.UtcNow.ToString("o")))
            {
              Logger.TraceSource.Error($"AppId: {context.ManifestId} OperationId: {context.OperationId} - Write LastDeploymentTime failed");
              return false;
            }
          }

          // Only a finished plan, Completed or Aborted, clears RunningOperationId. The id being
          // replaced is saved into the context before it is overwritten, and the SetValue and
          // DeleteValue results here are not checked.
          if (context.ExecutionState == ExecutionPlanState.Completed || context.ExecutionState == ExecutionPlanState.Aborted)
          {
            if (targetDeploymentRecord.GetValue($"{prefix}{SfdConstants.Deployment.LastOperationId}", out Guid lastOperationId))
            {
              context.PreviousLastOperationId = lastOperationId;
            }

            targetDeploymentRecord.SetValue($"{prefix}{SfdConstants.Deployment.LastOperationId}", context.OperationId);
            targetDeploymentRecord.DeleteValue(SfdConstants.Deployment.RunningOperationId);
            targetDeploymentRecord.DeleteValue(SfdConstants.Deployment.PreviousInstallCount);
          }

          // Detection gets its own timestamp key, because LastDeploymentTime was skipped above for
          // detect runs.
          if (detectionOperation)
          {
            if (!targetDeploymentRecord.SetValue($"{prefix}{SfdConstants.Deployment.LastOperationTime}", DateTime.UtcNow.ToString("o")))
            {
              Logger.TraceSource.Error($"AppId: {context.ManifestId} OperationId: {context.OperationId} - Write LastOperationTime failed");
              return false;
            }
          }
        }

        if (context.Dependencies.Any())
        {
          // GetDeploymentUser(true) yields the target SID whose store is tried first, and
          // GetDeploymentUser(false) yields the user SID used as a fallback.
          if (!context.GetService(out ITargetUser targetUser) || !targetUser.GetDeploymentUser(true, out SecurityIdentifier targetUserSid))
          {
            Logger.TraceSource.Error($"AppId: {context.ManifestId} OperationId: {context.OperationId} - Failed to determine deployment target sid");
            return false;
          }

          if (!targetUser.GetDeploymentUser(false, out SecurityIdentifier userSid))
          {
            Logger.TraceSource.Error($"AppId: {context.ManifestId} OperationId: {context.OperationId} - Failed to determine deployment user sid");
            return false;
          }

          foreach (DependencyContext dependency in context.Dependencies)
          {
            Guid dependencyId = dependency.ManifestId;

            // If the dependency record is not under the target SID, it is retried under the user
            // SID, unless both SIDs are the same.
            if (!StateStore.OpenRecord(targetUserSid.Value, dependencyId.AsString(), false, out IStateRecord targetDependencyRecord))
            {
              Logger.TraceSource.Error($"AppId: {context.ManifestId} OperationId: {context.OperationId} - GetDeploymentRecord ({dependencyId}) failed!");

              if (userSid == targetUserSid || !StateStore.OpenRecord(userSid.Value, dependencyId.AsString(), false, out targetDependencyRecord))
              {
                Logger.TraceSource.Error($"AppId: {context.ManifestId} OperationId: {context.OperationId} - GetDeploymentRecord ({dependencyId}, user: {userSid.Value}) failed!");
                // A dependency without a record in either store is skipped, and the method still
                // returns true.
                continue;
              }
            }

            using (targetDependencyRecord)
            {
              WriteAppDeploymentCountFields(context, dependencyId, false);

              // No dependency write can fail the method. Each failure is logged and the loop goes
              // on to the next field.
              if (!targetDependencyRecord.SetValue($"{prefix}{SfdConstants.Deployment.LastStatusCode}", dependency.OperationStatus))
              {
                Logger.TraceSource.Error($"AppId: {dependencyId} OperationId: {context.OperationId} - Write LastStatusCode failed!");
              }

              if (!targetDependencyRecord.SetValue($"{prefix}LastErrorHRESULT", dependency.LastError))
              {
                Logger.TraceSource.Error($"AppId: {dependencyId} OperationId: {context.OperationId} - Write LastErrorHRESULT failed!");
              }

              if (!string.IsNullOrEmpty(dependency.LastErrorDesc))
              {
                if (!targetDependencyRecord.SetValue($"{prefix}{SfdConstants.Deployment.LastErrorDesc}", dependency.LastErrorDesc))
                {
                  Logger.TraceSource.Error($"AppId: {dependencyId} OperationId: {context.OperationId} - Write LastErrorDesc failed");
                }
              }
              else
              {
                targetDependencyRecord.DeleteValue($"{prefix}{SfdConstants.Deployment.LastErrorDesc}");
              }

              if (!detectionOperation)
              {
                if (!targetDependencyRecord.SetValue(SfdConstants.Deployment.LastDeploymentTime, DateTime.UtcNow.ToString("o")))
                {
                  Logger.TraceSource.Error($"AppId: {dependencyId} OperationId: {context.OperationId} - Write LastDeploymentTime failed");
                }

                if (Enum.IsDefined(typeof(OperationType), dependency.OperationType))
                {
                  if (!targetDependencyRecord.SetValue(SfdConstants.Deployment.LastOperation, dependency.OperationType))
                  {
                    Logger.TraceSource.Error($"AppId: {dependencyId} OperationId: {context.OperationId} - Write LastOperation failed");
                  }
                }

                // Records which parent deployment last touched this dependency. Like the other
                // fields in this block, it is written only for non-detection runs.
                if (!targetDependencyRecord.SetValue(SfdConstants.Deployment.LastParentDeploymentId, dependency.ParentManifestId))
                {
                  Logger.TraceSource.Error($"AppId: {dependencyId} OperationId: {context.OperationId} - Write LastParentDeploymentId failed!");
                }
              }

              // The same completion cleanup as the main record, except that the previous operation
              // id is not captured into the context.
              if (context.ExecutionState == ExecutionPlanState.Completed || context.ExecutionState == ExecutionPlanState.Aborted)
              {
                targetDependencyRecord.SetValue($"{prefix}{SfdConstants.Deployment.LastOperationId}", context.OperationId);
                targetDependencyRecord.DeleteValue(SfdConstants.Deployment.RunningOperationId);
                targetDependencyRecord.DeleteValue(SfdConstants.Deployment.PreviousInstallCount);
              }
            }
          }
        }
        return true;
      }
      catch (Exception ex)
      {
        Logger.TraceSource.Error(ex);
      }

      return false;
    }

    /// <summary>
    /// Finds the context registered for this plan and writes the count fields for dmId with true.
    /// Returns false when the plan has no registered context.
    /// </summary>
    private bool WriteDeploymentRecord(IExecutionPlan executionPlan, Guid dmId)
    {
      if (!this.operationContexts.TryGetValue(executionPlan, out OperationContext context))
      {
        Logger.TraceSource.Error($"{dmId} No OperationContext found for ExecutionPlan: {executionPlan?.GetType().Name} ");
        return false;
      }

      Logger.TraceSource.Information($"{dmId} WriteAppDeploymentCountFields");
      return this.WriteAppDeploymentCountFields(context, dmId, true);
    }

    private async Task<bool> SendNotificationStatusAsync(OperationContext context, bool isDeploymentId, Guid manifestId)
    {
      try
      {
        // When both flags are on, MDM alerts are skipped and true is returned, so callers treat
        // the skip as success.
        if (featureFlags.IsHubFeatureFlagEnabled("SfdDeploymentStatus", false) && featureFlags.IsHubFeatureFlagEnabled("SfdAppStatusAlertFeatureFlag", false))
        {
          Logger.TraceSource.Information("MDM alerts are skipped as SfdAppStatusAlertFeatureFlag is enabled.");
          return true;
        }

        // Without an MDM account there is nowhere to send, and this is reported as a failure.
        if (String.IsNullOrEmpty(context.MdmAccountId))
        {
          return false;
        }

        // The CSP path prefix depends on whether manifestId is a deployment id, and the id is
        // appended to it.
        string cspNodePath = (isDeploymentId ? DmCspNodePathPrefix : CmCspNodePathPrefix) + manifestId.AsString();
        // The status is formatted as eight uppercase hex digits, so a status of 255 becomes
        // "000000FF". The same value is also passed as a number.
        string statusCode = $"{(uint)context.OperationStatus:X8}";

        return await MdmNotifications.SendMdmNotificationAsync(context.MdmAccountId, AlertTypeDeploymentStatus, cspNodePath, statusCode, (uint)context.OperationStatus).SuppressContextFlow();
      }
      catch (Exception ex)
      {
        Logger.TraceSource.Error(ex);
      }

      return false;
    }

    /// <summary>
    /// Resolves a display name for each app and hands all of them to the reboot component in a
    /// single call. Returns true when EnhancedRebootToast bypasses that call.
    /// </summary>
    private bool OnNotifyAppsInstalledOnReboot(List<KeyValuePair<Guid, IOperationContext>> apps)
    {
      try
      {
        if (this.featureFlags.IsHubFeatureFlagEnabled("EnhancedRebootToast", false))
        {
          Logger.TraceSource.Information("Bypassing COM call.");
          return true;
        }

        Logger.TraceSource.Information($"Processing {apps.Count} apps completed on reboot.");

        var mappedAppIdNames = new List<(Guid, string, uint)>();
        foreach (var app in apps)
        {
          // Names are read from the shared "AppManifests" store, not from a per-user store. Apps
          // whose record cannot be opened are left out of the list.
          if (!StateStore.OpenRecord("AppManifests", app.Key.AsString(), true, out IStateRecord recordState))
          {
            Logger.TraceSource.Error("Failed to open store record for: " + app.Key.AsString());
            continue;
          }

          using (recordState)
          {
            // A missing name falls back to the app id string, so the app is still reported.
            if (!recordState.GetValue(SfdConstants.Deployment.Name, out string name))
            {
              Logger.TraceSource.Error("Failed to find name value for app: " + app.Key.AsString());
              name = app.Key.AsString();
            }

            // Each entry holds the app id, its name and its operation status as an unsigned
            // number.
            mappedAppIdNames.Add((app.Key, name, (uint)app.Value.OperationStatus));
          }
        }

        reboot.AppsInstalledOnReboot(mappedAppIdNames.ToArray());
        return true;
      }
      catch (Exception ex)
      {
        Logger.TraceSource.Error(ex);
      }

      return false;
    }
  }
}
