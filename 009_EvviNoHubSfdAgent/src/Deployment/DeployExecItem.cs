/*
 * Runs one deployment manifest's install or uninstall method through a plugin execution handler,
 * and runs the opposite method on rollback. The public ExecuteAsync guards each run with a hidden
 * marker file named after the manifest id, rolls back first if an earlier marker is still there,
 * and then calls the private ExecuteAsync. That method picks the method from
 * ExecutionRecord.Argument and loads the manifest and settings from the deployment object cache.
 * It points the process's current directory at the content cache, runs the handler and restores
 * the directory. Results come back as an exit code, an execution status and a flag. ExStatus
 * carries a description prefixed with the deployment state, and in detection mode the outcome is
 * also written as IsInstalled into the state store.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Deployment.Cache;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Interop.Windows;
using EvviNo.Hub.SfdAgent.Schemas;
using EvviNo.Hub.SfdAgent.Security;
using EvviNo.Hub.SfdAgent.Utils;
using EvviNo.Hub.HubApi.Apps;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    /// A deployment execution item.
    /// </summary>
    public class DeployExecItem : ExecutionItem, IDetectExecutionPlanItem
    {
        /// <summary>
        /// Exit code returned when the plugin run is treated as successful; ErrorSuccess is also
        /// the value the plugin's exit code is compared against when deciding success.
        /// </summary>
        private const uint ErrorSuccess = 0;
        /// <summary>
        /// Exit code returned on every failure path in this class, including caught exceptions and
        /// a failed IsInstalled write.
        /// </summary>
        private const uint InternalError = 0x80004005;
        private const uint NoExecutionStatus = 0;

        /// <summary>
        /// Content cache helper, used only to create and locate the cache directory that becomes
        /// the working directory during a plugin run.
        /// </summary>
        private readonly ICacheUtility deploymentCacheUtility;

        public DeployExecItem(
            IExecutionPlan executionPlan,
            ExecutionRecord executionRecord,
            ICacheUtility cacheUtility)
            : base(executionPlan, executionRecord)
        {
            this.deploymentCacheUtility = cacheUtility;
        }

        /// <summary>
        /// When true, each outcome is also stored as the IsInstalled value in the state store. When
        /// false, UpdateIsInstalled does nothing and reports success.
        /// </summary>
        public bool IsDetection { get; set; }

        /// <summary>
        /// The injected properties are set from outside after construction, and most are used
        /// without null checks. A missing one surfaces as an exception that the ExecuteAsync catch
        /// blocks turn into InternalError.
        /// </summary>
        public IDeploymentObjectCache DeploymentObjectCache { get; set; }

        public IStateStore StateStore { get; set; }

        public IAccessControl AccessControl { get; set; }

        public IAppDataFolder AppDataFolder { get; set; }

        public ISys Sys { get; set; }

        public IWindowsIdentity WindowsIdentity { get; set; }

        public IKernel32 Kernel32 { get; set; }
        /// <summary>
        /// Patch manifests skip the real rollback and run only the base rollback. Anything else,
        /// including the case where DeploymentObjectCache is null, goes through the private
        /// ExecuteAsync with rollback set, which flips install and uninstall for Arguments 0 and 1.
        /// </summary>
        public override async Task RollbackAsync()
        {
            if (this.DeploymentObjectCache != null && this.DeploymentObjectCache.IsPatch(this.ExecutionRecord.ManifestId))
            {
                // Patch rollback is currently not supported. It requires the product to be "locked" by the SFD Agent, as the  
                // rollback action initiates reinstallation of the product, which will install the product and all patches to  
                // bring it up to the latest version, i.e. completely undoing the rollback in the process. However, as we  
                // lack tools to reliably monitor a product lock, it is currently considered too risky to implement this. It's  
                // better to not do a rollback rather than to do a rollback that undoes itself.
                Logger.TraceSource.Information($"Patch rollback is a no-op for {this.ExecutionRecord.ManifestId}. Skipping deployment rollback.");
                await base.RollbackAsync().SuppressContextFlow();
                return;
            }
            else
            {
                await this.ExecuteAsync(true, CancellationToken.None).SuppressContextFlow();
            }
        }
        /// <summary>
        /// Wraps the real execution in a marker file so an interrupted run can be detected on the
        /// next attempt. Any exception is logged and reported as (InternalError, NoExecutionStatus,
        /// false).
        /// </summary>
        public override async Task<(uint, uint, bool)> ExecuteAsync(CancellationToken cancellationToken)
        {
            try
            {
                // one time initialization of fields in ExStatus that need to be populated for each this.StateStore access
                DeploymentState deploymentState = this.ExecutionRecord.GetState();
                InitExecStatusReasonCode(deploymentState);
                
                // get temp folder to store the plugin executing status
                string taskExecutingMarkFilePath = this.ExecutionRecord.ManifestId.AsString();
                if (!this.AppDataFolder.GetPath(SfdConstants.Folder.TempDeployment, true, out string taskExecutingMarkFilePathRoot))
                {
                    Logger.TraceSource.Error("Couldn't create app temp folder.");
                    this.ExStatus.Description = $"<{deploymentState}> Failed to create app temp folder";
                    this.ExStatus.SealTimestamp();
                    return (InternalError, NoExecutionStatus, false);
                }

                taskExecutingMarkFilePath = Path.Combine(taskExecutingMarkFilePathRoot, taskExecutingMarkFilePath);
                if (SysIO.Exists(taskExecutingMarkFilePath))
                {
                    // Existing file means that a prior execution attempt for this manifest was unable to clean up the
                    // file for an unexpected reason. The prior attempt may have been abruptly interrupted, e.g. device
                    // hard shutdown during execution. Therefore, we try to reverse it before carrying the following
                    // operations. Note that Rollback() is a no-op if there isn't existing installation state to roll back,
                    // e.g. initial execution and service crash before state is updated.
                    Logger.TraceSource.Warning("Prior execution may be interrupted abruptly. Try to reverse it now.");
                    await this.RollbackAsync().SuppressContextFlow();
                }

                // The stale marker is removed before a new one is created, so the marker on disk
                // always belongs to the current run.
                SysIO.Delete(taskExecutingMarkFilePath);
                
                // FileOptions.DeleteOnClose ties the marker's lifetime to this stream. Disposing
                // it at the end of the using block removes the file, so a marker still on disk
                // means an earlier stream was never closed normally.
                if (!SysIO.CreateFile(taskExecutingMarkFilePath,
                                        out FileStream taskExecutingMarkFileStream,
                                        4096,
                                        FileOptions.DeleteOnClose,
                                        FileAttributes.Hidden))
                {
                    Logger.TraceSource.Error($"{taskExecutingMarkFilePath} - Failed to create temp execution mark file.");
                    this.ExStatus.Description = $"<{deploymentState}> Failed to create temp execution mark file";
                    this.ExStatus.SealTimestamp();
                    return (InternalError, NoExecutionStatus, false);
                }

                // The stream stays open for the whole awaited inner run, so the marker exists
                // exactly while the plugin is executing.
                using (taskExecutingMarkFileStream)
                {
                    return await this.ExecuteAsync(false, cancellationToken).SuppressContextFlow();
                }
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
                return (InternalError, NoExecutionStatus, false);
            }
        }
        /// <summary>
        /// Does the actual work for both a normal run (rollback false) and a rollback (rollback
        /// true). Every failure path sets ExStatus.Description, seals its timestamp and records
        /// IsInstalled false. The missing-method path differs and records true.
        /// </summary>
        private async Task<(uint exitCode, uint executionStatus, bool rebootRequired)> ExecuteAsync(bool rollback, CancellationToken cancellationToken)
        {
            string currentDir = null;
            try
            {
                // one time initialization of fields in ExStatus that need to be populated for each this.StateStore access
                DeploymentState deploymentState = this.ExecutionRecord.GetState();
                InitExecStatusReasonCode(deploymentState);
                
                if (!this.DeploymentObjectCache.GetDeploymentManifest(this.ExecutionRecord.ManifestId, out DeploymentManifest deploymentManifest))
                {
                    Logger.TraceSource.Error($"GetDeploymentManifest({this.ExecutionRecord.ManifestId}) Failed!");
                    this.ExStatus.Description = $"<{deploymentState}> Failed to get deployment manifest";
                    this.ExStatus.SealTimestamp();
                    this.UpdateIsInstalled(false);
                    return (InternalError, NoExecutionStatus, false);
                }

                // Method choice, traced: Argument 0 installs on a normal run and uninstalls on
                // rollback. Argument 1 uninstalls on a normal run and installs on rollback.
                // Argument 2 installs in both cases, and any other value is rejected as invalid.
                DeploymentManifestMethodID methodID;

                if ((rollback && this.ExecutionRecord.Argument == 1) ||
                    (!rollback && this.ExecutionRecord.Argument == 0))
                {
                    methodID = DeploymentManifestMethodID.install;
                }
                else if ((rollback && this.ExecutionRecord.Argument == 0) ||
                    (!rollback && this.ExecutionRecord.Argument == 1))
                {
                    methodID = DeploymentManifestMethodID.uninstall;
                }
                else if (this.ExecutionRecord.Argument == 2)
                {
                    methodID = DeploymentManifestMethodID.install;
                }
                else
                {
                    Logger.TraceSource.Error($"Invalid ExecutionRecord.Argument: {this.ExecutionRecord.Argument}");
                    this.ExStatus.Description = $"<{deploymentState}> Failed to identify valid ExecutionRecord argument";
                    this.ExStatus.SealTimestamp();
                    this.UpdateIsInstalled(false);
                    return (InternalError, NoExecutionStatus, false);
                }

                // A manifest without the chosen method counts as done, not failed. IsInstalled is
                // recorded as true and the third value is true, and only a failed IsInstalled
                // write turns the exit code into InternalError.
                if (!deploymentManifest.GetMethod(methodID, out string plugin, out IDictionary<string, object> methodSettings))
                {
                    this.ExStatus.Description = $"<{deploymentState}> Failed to identify deployment manifest method";
                    this.ExStatus.SealTimestamp();
                    if (!this.UpdateIsInstalled(true))
                    {
                        return (InternalError, NoExecutionStatus, true);
                    }

                    return (ErrorSuccess, NoExecutionStatus, true);
                }

                PluginFlags pluginFlags = PluginFlags.None;
                
                // An x86 manifest on a 64-bit OS is flagged so the plugin runs it under WoW64. On
                // a 32-bit OS, or for other architectures, the flag stays off.
                if (Environment.Is64BitOperatingSystem &&
                    deploymentManifest.Identity.Architecture == DeploymentManifestIdentityArchitecture.x86)
                {
                    pluginFlags |= PluginFlags.ArchitectureWoW64;
                }

                // Patches need their content manifest and article id in the method settings. If
                // either the content manifest id or the content manifest itself cannot be found,
                // the run fails before any plugin is loaded.
                if (deploymentManifest.IsPatch())
                {
                    if (deploymentManifest.GetContentManifestId(out Guid contentManifestID) &&
                        this.DeploymentObjectCache.GetContentManifest(contentManifestID, out ContentManifest contentManifest))
                    {
                        methodSettings["ContentManifest"] = contentManifest;
                        methodSettings["ArticleID"] = deploymentManifest.Identity.ArticleID;
                        pluginFlags |= PluginFlags.Patch;
                    }
                    else
                    {
                        Logger.TraceSource.Error("Failed to get content manifest for patch deployment");
                        this.ExStatus.Description = $"<{deploymentState}> Failed to get content manifest for patch deployment";
                        this.ExStatus.SealTimestamp();
                        this.UpdateIsInstalled(false);
                        return (InternalError, NoExecutionStatus, false);
                    }
                }

                // Only the "Exec" plugin type is recognised, so any other plugin name in the
                // manifest ends the run here.
                if (!this.GetExecutionHandler(plugin, out IExecutionHandler pluginExecHandler))
                {
                    Logger.TraceSource.Error("Failed to load deployment plugin");
                    this.ExStatus.Description = $"<{deploymentState}> Failed to get execution handler";
                    this.ExStatus.SealTimestamp();
                    this.UpdateIsInstalled(false);
                    return (InternalError, NoExecutionStatus, false);
                }
                // The current directory is process-wide. currentDir receives the previous
                // directory only once the switch has happened, so both the normal path and the
                // catch block restore it only when it was actually changed.
                if (!this.SetCurrentDirectoryAsCache(out currentDir))
                {
                    Logger.TraceSource.Error("Unable to set directory to cache");
                    this.ExStatus.Description = $"<{deploymentState}> Failed to set current directory as cache";
                    this.ExStatus.SealTimestamp();
                    this.UpdateIsInstalled(false);
                    return (InternalError, NoExecutionStatus, false);
                }

                // Pass the PolicyAppDeferral exit codes to the plugin using the "DeferralExitCodeList" key.
                if (!this.AddInstallDeferralSettings(this.ExecutionRecord.ManifestId, methodSettings))
                {
                    // Missing deferral settings are only logged; the plugin still runs, just
                    // without the "DeferralExitCodeList" setting.
                    Logger.TraceSource.Warning($"AddInstallDeferralSettings({this.ExecutionRecord.ManifestId}) failed.");
                }
                
                (uint exitCode, uint executionStatus) = await pluginExecHandler.RunAsync(
                    pluginFlags, methodSettings, this, cancellationToken).SuppressContextFlow();

                // Once all plugin execution is complete, reset CWD
                bool success = false;
                // Success needs both checks. For example, exit code 0 with a status that includes
                // Successful counts as success, while exit code 0 with a status lacking
                // Successful, or any non-zero exit code, does not.
                if (exitCode == ErrorSuccess && ExecutionStatusExtensions.IsIn(ExecutionStatus.Successful, executionStatus))
                {
                    success = true;
                }
                
                // The handler's status is copied before the directory reset, so ExStatus reflects
                // the plugin run even if restoring the directory later throws.
                this.UpdateExecStatus(pluginExecHandler);
                
                if (!String.IsNullOrEmpty(currentDir))
                {
                    Logger.TraceSource.Information($"Resetting current directory to: {currentDir}");
                    Directory.SetCurrentDirectory(currentDir);
                }

                // A failed IsInstalled write overrides the plugin's exit code with InternalError,
                // but the returned success flag still reflects the plugin result.
                if (!this.UpdateIsInstalled(success))
                {
                    exitCode = InternalError;
                }

                return (exitCode, executionStatus, success);
            }
            catch (Exception e)
            {
                // Exceptions from the plugin or the cache land here. The directory is restored and
                // IsInstalled is recorded false before reporting InternalError.
                Logger.TraceSource.Error(e);
                if (!String.IsNullOrEmpty(currentDir))
                {
                    Logger.TraceSource.Information($"Resetting current directory to: {currentDir}");
                    Directory.SetCurrentDirectory(currentDir);
                }

                this.UpdateIsInstalled(false);
                return (InternalError, NoExecutionStatus, false);
            }
        }

        /// <summary>
        /// Returns true whenever no write is needed, which is whenever IsDetection is false. In
        /// detection mode it returns true only if the deployment user's record for this manifest
        /// opens and the value is set. Any exception or refusal is logged and gives false.
        /// </summary>
        private bool UpdateIsInstalled(bool success)
        {
            // "IsInstalled" is only recorded when the installation
            // is executed for detection.
            if (this.IsDetection)
            {
                try
                {
                    if (this.GetDeploymentUser(out System.Security.Principal.SecurityIdentifier deploymentUser) &&
                        this.StateStore.OpenRecord(deploymentUser.Value, this.ExecutionRecord.ManifestId.AsString(),
                            false,
                            true,
                            out IStateRecord stateRecord))
                    {
                        using (stateRecord)
                        {
                            if (stateRecord.SetValue("IsInstalled", success))
                            {
                                return true;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.TraceSource.Error(e);
                }

                Logger.TraceSource.Error("Failed to write IsInstalled field to registry");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Maps a plugin type name to a handler. Only "Exec" is known, compared case-insensitively,
        /// and it gets a new ExecutionHandler built from Sys and WindowsIdentity. Null, empty or
        /// unknown names give false with a null handler.
        /// </summary>
        private bool GetExecutionHandler(string type, out IExecutionHandler execHandler)
        {
            execHandler = null;
            if (String.IsNullOrEmpty(type))
            {
                Logger.TraceSource.Error("type cannot be null or empty.");

                return false;
            }

            if (String.Equals(type, "Exec", StringComparison.InvariantCultureIgnoreCase))
            {
                execHandler = new ExecutionHandler(this.Sys, this.WindowsIdentity);
                return true;
            }

            Logger.TraceSource.Error("Unknown type: " + type);
            return false;
        }

        /// <summary>
        /// Copies the policy's "AppDeferrals.ExitCodes" string for this manifest into the settings
        /// under "DeferralExitCodeList". It returns false, leaving settings untouched, when the
        /// policy record or value is absent.
        /// </summary>
        private bool AddInstallDeferralSettings(Guid manifestId, IDictionary<string, object> settings)
        {
            if (this.StateStore.OpenRecord(
                "Policy",
                manifestId.AsString(),
                true,
                out IStateRecord stateRecord))
            {
                using (stateRecord)
                {
                    if (stateRecord.GetValue("AppDeferrals.ExitCodes", out string value))
                    {
                        Logger.TraceSource.Information($"Loaded PolicyAppDeferral options for {manifestId}");
                        // Add is used, not the indexer, so the key is expected to be absent from
                        // the method settings at this point.
                        settings.Add("DeferralExitCodeList", value);
                        return true;
                    }
                }
            }

            Logger.TraceSource.Information($"Could not get PolicyAppDeferral options for {manifestId}");
            return false;
        }

        /// <summary>
        /// Switches the working directory to the content cache of this manifest and returns the
        /// previous directory through currentDir for the caller to restore. It fails without
        /// changing the directory if the manifest, its content manifest id, the deployment user or
        /// the cache cannot be obtained.
        /// </summary>
        private bool SetCurrentDirectoryAsCache(out string currentDir)
        {
            Guid contentManifestID = default;
            currentDir = null;
            try
            {
                // The manifest is fetched again here rather than passed in. A manifest whose
                // ContentManifest is null makes the id parse fail, so the method returns false.
                if (!this.DeploymentObjectCache.GetDeploymentManifest(this.ExecutionRecord.ManifestId, out DeploymentManifest deploymentManifest) ||
                    !GuidExtensions.FromString(deploymentManifest.ContentManifest?.Id, out contentManifestID))
                {
                    return false;
                }

                if (!this.GetDeploymentUser(out System.Security.Principal.SecurityIdentifier user))
                {
                    Logger.TraceSource.Error("GetDeploymentSID failed");
                    return false;
                }

                //By calling CreateCache we're guaranteed to have
                //an existing cache directory on disk at which
                //to play back the streams from the content file.
                if (!this.deploymentCacheUtility.CreateCache(contentManifestID, user, out bool created))
                {
                    Logger.TraceSource.Error("CreateCache failed");
                    return false;
                }

                if (!this.deploymentCacheUtility.GetCache(contentManifestID, out string cachePath))
                {
                    Logger.TraceSource.Error("GetCache failed");
                    return false;
                }

                // currentDir is assigned only now, immediately before the switch, so any earlier
                // failure leaves it null and the caller has nothing to restore.
                currentDir = Directory.GetCurrentDirectory();
                Logger.TraceSource.Information($"Setting current directory to: {cachePath}");
                Directory.SetCurrentDirectory(cachePath);

                return true;
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
                return false;
            }
        }
        /// <summary>
        /// Replaces this item's ExStatus with the handler's only when the handler wrote a
        /// description, so an empty handler status keeps the one set earlier. The adopted
        /// description gets the current deployment state as a prefix, matching the "&lt;state&gt;"
        /// format used on the failure paths.
        /// </summary>
        private void UpdateExecStatus(IExecutionHandler execHandler)
        {
            if (!execHandler.ExStatus.Description.IsNullOrEmpty())
            {
                this.ExStatus = execHandler.ExStatus;
                DeploymentState deploymentState = this.ExecutionRecord.GetState();
                if (deploymentState == DeploymentState.ExecDeployment)
                {
                    this.ExStatus.ReasonCode = ExReasonCode.Exec;
                }
                else if (deploymentState == DeploymentState.Rollback)
                {
                    this.ExStatus.ReasonCode = ExReasonCode.Exec;
                }
                this.ExStatus.Description = $"<{deploymentState}> " + this.ExStatus.Description;
            }
        }
        /// <summary>
        /// Sets the reason code from the deployment state before any status description is written.
        /// ExecDeployment and Rollback both map to Exec, and every other state maps to None. It
        /// runs in both ExecuteAsync overloads, so a normal run sets it twice from the same state.
        /// </summary>
        private void InitExecStatusReasonCode(DeploymentState state)
        {
            if (state == DeploymentState.ExecDeployment)
            {
                this.ExStatus.ReasonCode = ExReasonCode.Exec;
            }
            else if (state == DeploymentState.Rollback)
            {
                this.ExStatus.ReasonCode = ExReasonCode.Exec;
            }
            else
            {
                this.ExStatus.ReasonCode = ExReasonCode.None;
            }
        }
    }
}
