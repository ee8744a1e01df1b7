/*
 * Runs the agent's wipe and self-uninstall. RunAsync reads UninstallFlag from the state store.
 * When the flag is clear, it only makes sure the scheduled tasks exist. When it is set, WipeAsync
 * queues forced uninstalls for managed apps that are not retained, and TryUninstallAsync then
 * either tears the agent down or reschedules the install-validation task to try again. Passes
 * share the UninstallFlag and UninstallAttemptedFlag timestamps in the store, and WipeAsync fills
 * the keep-apps fields that ShouldRetain reads. SaveLanvaRenMDMDll records the DLL path that
 * DeleteSelf later needs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32.TaskScheduler;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Common.Utils;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Deployment.Utils;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Security;
using EvviNo.Hub.SfdAgent.Tasks;
using EvviNo.Hub.SfdAgent.Utils;
using Environment = System.Environment;
using Task = System.Threading.Tasks.Task;

namespace EvviNo.Hub.SfdAgent.Deployment;

public class InstallAgent
{
    /// <summary>
    /// Minimum gap between teardown attempts, and also the delay used to reschedule the task. It
    /// can be overridden by the common store value UninstallRetrySeconds.
    /// </summary>
    private const int UninstallRetrySecondsDefault = 30;
    /// <summary>
    /// Seconds after UninstallFlag was first set before teardown is forced, even with queued
    /// operations left (14400 s is four hours). It can be overridden by UninstallTimeoutSeconds.
    /// </summary>
    private const int UninstallTimeoutSecondsDefault = 14400;

    private readonly TaskSchedulerService taskSchedulerService;

    private readonly IStateStore stateStore;
    private readonly ILanvaRenMdmApi lanvaRenMDMApi;
    private readonly IOperationQueue operationQueue;
    private readonly IDeploymentObjectCache deploymentObjectCache;
    /// <summary>
    /// Used to build the legacy DLL path and to tell whether the saved DLL already lived in the
    /// system folder.
    /// </summary>
    private readonly string system32Path = Environment.GetFolderPath(Environment.SpecialFolder.System);

    /// <summary>
    /// Path to LanvarenMdm.dll only populated if it was registered to the machine when
    /// the uninstall was started, not last verified to still live there.
    /// </summary>
    private string? lastLanvaRenMdmDllPath;

    /// <summary>
    /// Set by WipeAsync before its loop and read by ShouldRetain for each app, so ShouldRetain
    /// depends on WipeAsync having run first.
    /// </summary>
    private bool isKeepAppsConfigured;
    private bool keepApps;
    private bool isWindowsServer;

    public InstallAgent(TaskSchedulerService taskSchedulerService, IStateStore stateStore, ILanvaRenMdmApi lanvaRenMDMApi, IOperationQueue operationQueue, IDeploymentObjectCache deploymentObjectCache)
    {
        this.taskSchedulerService = taskSchedulerService;
        this.stateStore = stateStore;
        this.lanvaRenMDMApi = lanvaRenMDMApi;
        this.operationQueue = operationQueue;
        this.deploymentObjectCache = deploymentObjectCache;
    }

    /// <summary>
    /// Returns true when no uninstall is pending and EnsureTasks succeeds, or when an uninstall
    /// pass leaves nothing scheduled. It returns false when the store is missing or another pass is
    /// due. The wipe result is only logged, so a failed wipe does not stop the agent teardown that
    /// follows.
    /// </summary>
    public virtual async Task<bool> RunAsync(CancellationToken cancellationToken)
    {
        if (stateStore == null)
        {
            Logger.TraceSource.Error("State store is NULL!");
            return false;
        }
        var uninstallFlag = stateStore.GetFlag("UninstallFlag", out var uninstallFlagTimestamp);
        Logger.TraceSource.Information($"UninstallFlag: {uninstallFlag}, uninstallFlagTimestamp: {uninstallFlagTimestamp}");
        if (uninstallFlag)
        {
            var wipeResult = await WipeAsync().ConfigureAwait(false);
            Logger.TraceSource.Information($"WipeAsync result: {wipeResult}");

            // The first tuple element is inverted, so "still scheduled" becomes a false result.
            return !(await TryUninstallAsync().SuppressContextFlow()).uninstallScheduled;
        }

        return taskSchedulerService.EnsureTasks();
    }

    /// <summary>
    /// The first element is true when another pass is pending or an error occurred. The second is
    /// true only when the validation task no longer exists and DeleteSelf was called. The third is
    /// true only on a pass that reaches the normal end.
    /// </summary>
    public virtual async Task<(bool uninstallScheduled, bool uninstallCompleted, bool firstAttempt)> TryUninstallAsync()
    {
        if (stateStore == null)
        {
            Logger.TraceSource.Error("State store is NULL!");
            // A missing store is reported as still scheduled, which makes RunAsync return false.
            return (true, false, false);
        }

        try
        {
            // The install-validation task also serves as the uninstall task. If it is gone,
            // nothing can be rescheduled, so the agent deletes itself at once, ignores
            // DeleteSelf's result and reports completion.
            using var task = TaskService.Instance.GetTask(SfdConstants.Tasks.InstallValidationPath);

            if (task is null)
            {
                Logger.TraceSource.Information("Uninstall task is null. Calling DeleteSelf and exiting.");
                DeleteSelf();
                return (false, true, false);
            }

            //How long to wait for dependent apps to finish asynchronous uninstall
            var uninstallRetrySeconds = stateStore.GetCommonStoreValue("UninstallRetrySeconds", UninstallRetrySecondsDefault);
            if (uninstallRetrySeconds != UninstallRetrySecondsDefault)
            {
                Logger.TraceSource.Information($"Uninstall retry seconds override: {uninstallRetrySeconds}");
            }

            var uninstallTimeoutSeconds = stateStore.GetCommonStoreValue("UninstallTimeoutSeconds", UninstallTimeoutSecondsDefault);
            if (uninstallTimeoutSeconds != UninstallTimeoutSecondsDefault)
            {
                Logger.TraceSource.Information($"Uninstall timeout seconds override: {uninstallTimeoutSeconds}");
            }

            Logger.TraceSource.Information($"uninstallRetrySeconds={uninstallRetrySeconds}, uninstallTimeoutSeconds={uninstallTimeoutSeconds}");

            //Clearing the triggers for this task will also prevent MDM/SFD from running the task.
            task?.ClearTriggers(TaskTriggerType.Time);

            bool forceUninstall = task is null;
            var timeNow = DateTime.UtcNow;
            DateTime uninstallDateTime;
            // Starts as true, so the first pass (which only sets the flag) never tears anything
            // down and always reschedules.
            bool isBlocked = true;
            bool uninstallScheduled = true;

            // The flag's timestamp marks the first pass and is never reset here, so the timeout
            // counts from then. For example, with the default 14400 s, a pass 14401 s later forces
            // teardown.
            var uninstallFlagPresent = stateStore.GetFlag("UninstallFlag", out uninstallDateTime);
            if (uninstallFlagPresent)
            {
                //UninstallFlag is currently set. Don't reset it, just calculate retries, etc
                //If totally uninstall seconds have expired - uninstall now.
                var secondsSinceCreated = timeNow.Subtract(uninstallDateTime).TotalSeconds;
                Logger.TraceSource.Information($"Seconds since created: {secondsSinceCreated}, UNINSTALL_TIMEOUT_SECONDS={uninstallTimeoutSeconds}");
                if (secondsSinceCreated > uninstallTimeoutSeconds)
                {
                    forceUninstall = true;
                    Logger.TraceSource.Warning($"It's been {secondsSinceCreated} seconds since uninstall flag set!!! Forcing uninstall.");
                }
                else
                {
                    Logger.TraceSource.Information($"It's been {secondsSinceCreated} seconds since uninstall flag set. Timeout in {uninstallTimeoutSeconds - secondsSinceCreated} seconds.");
                }
            }
            else
            {
                //This is our first running of the uninstall task

                stateStore.SetFlag("UninstallFlag", true);
                // Clearing the attempt flag makes a later unblocked pass start a fresh retry wait
                // instead of reusing an old timestamp.
                stateStore.SetFlag("UninstallAttemptedFlag", false);
            }

            if (uninstallFlagPresent)
            {
                // Blocked while the operation queue still holds pending work.
                isBlocked = IsUninstallBlocked();
                Logger.TraceSource.Information($"IsUninstallBlocked => {isBlocked}");

                if (isBlocked)
                {
                    // Resetting the flag while blocked means the first pass after the queue drains
                    // sets it and waits another retry interval before teardown, which gives MDM
                    // time to queue more uninstalls.
                    stateStore.SetFlag("UninstallAttemptedFlag", false);
                }
                else if (!forceUninstall)
                {
                    // With retry 30 and the attempt flag set at T, a pass at T+20 gives 20 < 30
                    // and stays blocked, while a pass at T+35 proceeds to teardown.
                    if (stateStore.GetFlag("UninstallAttemptedFlag", out DateTime uninstallAttemptedDateTime))
                    {
                        var secondsSinceLastAttempt = timeNow.Subtract(uninstallAttemptedDateTime).TotalSeconds;
                        Logger.TraceSource.Information($"Seconds since last attempt: {secondsSinceLastAttempt}, uninstallRetrySeconds={uninstallRetrySeconds}");

                        if (secondsSinceLastAttempt < uninstallRetrySeconds)
                        {
                            Logger.TraceSource.Information($"Delaying SFD uninstall to allow MDM to queue additional uninstalls. Seconds since last attempt: {secondsSinceLastAttempt}");
                            isBlocked = true;
                        }
                    }
                    else
                    {
                        Logger.TraceSource.Information("Delaying SFD uninstall to allow MDM to queue additional uninstalls");
                        stateStore.SetFlag("UninstallAttemptedFlag", true);
                        isBlocked = true;
                    }
                }
            }

            // A forced uninstall goes ahead even with queued operations left.
            if (!isBlocked || forceUninstall)
            {
                // Records the registered DLL path before unregistering, so DeleteLegacyBinaries
                // knows which file to remove.
                SaveLanvaRenMDMDll();
                Logger.TraceSource.Information($"Running DllUnregisterServer Blocked = {isBlocked}, forceUninstall = {forceUninstall}");

                // This flag is held at false for the duration of the unregister call and removed
                // afterwards.
                stateStore.SetFlag("SkipLegacyDataCleanup", false);
                var path = Path.Combine(system32Path, "LanvaRenMDM.dll");
                if (File.Exists(path))
                {
                    // Silently unregisters the DLL with a 30 second limit. A nonzero exit sets the
                    // first result to false and triggers a reschedule below, but teardown
                    // continues.
                    var dllUnregisterServerExitCode = (await ProcessUtils.RunCommandAsync($"regsvr32 /u /s {path}", timeout: TimeSpan.FromSeconds(30)).ConfigureAwait(false));
                    if (dllUnregisterServerExitCode != 0)
                    {
                        uninstallScheduled = false;
                        Logger.TraceSource.Error($"DllUnregisterServer failed with {dllUnregisterServerExitCode}");
                    }
                    else
                    {
                        Logger.TraceSource.Information("DllUnregisterServer succeeded.");
                    }
                }
                else
                {
                    Logger.TraceSource.Information("LanvaRenMDM.dll does not exists. Skipping DllUnregisterServer");
                }

                stateStore.ClearFlag("SkipLegacyDataCleanup");
                // If DeleteSelf fails, the folder, registry and link cleanup are skipped and the
                // task is rescheduled. On success, the results of those three steps are not
                // checked.
                if (DeleteSelf())
                {
                    Logger.TraceSource.Information("DeleteSelf succeeded.");
                    CleanupLanvaRenMDMFolder();
                    DeleteRegistryData();
                    DeleteSymbolicLinks();
                }
                else
                {
                    uninstallScheduled = false;
                    Logger.TraceSource.Error("DeleteSelf failed");
                }
            }

            // Schedule takes milliseconds, so the default of 30 seconds becomes 30000.
            if (isBlocked || !uninstallScheduled)
            {
                task?.Schedule(uninstallRetrySeconds * 1000);
                Logger.TraceSource.Warning($"ScheduleTask({SfdConstants.Tasks.InstallValidationPath}, {uninstallRetrySeconds} seconds) OK");
            }

            // The first element stays true after a successful teardown and becomes false if
            // unregister or DeleteSelf failed.
            return (uninstallScheduled, false, true);
        }
        catch (Exception ex)
        {
            Logger.TraceSource.Error($"Unable to schedule/execute uninstall task, err {ex}");
            // Any exception is reported as still scheduled, so RunAsync returns false.
            return (true, false, false);
        }
        finally
        {
            Logger.TraceSource.Information("Returning");
        }
    }

    /// <summary>
    /// Returns 0 when there is nothing to remove or the queue runner was started, and 1 when the
    /// app list cannot be read or the queue fails to start. A failure to queue a single app is only
    /// logged.
    /// </summary>
    public virtual async Task<int> WipeAsync()
    {
        // Guid.Empty reads the device-wide KeepApps policy. The result and whether it is
        // configured are both cached for ShouldRetain.
        isKeepAppsConfigured = stateStore.GetPolicyValue(SfdConstants.PolicyNames.KeepApps.ToString(), Guid.Empty, out keepApps);
        isWindowsServer = WindowsServerDetector.IsWindowsServer();

        var targetedUserSid = stateStore.GetCommonStoreValue("TargetedUserSID", string.Empty);
        if (string.IsNullOrWhiteSpace(targetedUserSid))
        {
            Logger.TraceSource.Warning("TargetedUserSID is empty. Cannot uninstall managed apps for TargetedUserSID.");
        }

        // An empty SID is still passed on; the warning above is the only handling of that case.
        if (!lanvaRenMDMApi.GetApps(targetedUserSid, true, out var appList))
        {
            Logger.TraceSource.Error($"Failed to retrieve managed apps for User Sid {targetedUserSid} and System Sid.");
            return 1;
        }

        if (appList.Length == 0)
        {
            Logger.TraceSource.Information("Apps list is zero. There is no app to uninstall.");
            return 0;
        }

        var workToDo = false;
        Logger.TraceSource.Information($"Apps count to uninstall: {appList.Length}");
        foreach (var app in appList)
        {
            // Apps that are not installed have nothing to remove.
            if (!app.IsInstalled)
            {
                continue;
            }

            //Don't skip permanent apps (internal managed apps) or apps where the publisher cannot verify ownership so we can properly retain/remove them.
            //This is not a comprehensive list of publisher verification issues as apps can expire or be revoked, but these do indicate are scenarios where we know publisher verification won't succeed.
            if (InstallCountFlags.IsPermanent(app.InstallCount) && !InstallCountFlags.IsAssumeManaged(app.InstallCount))
            {
                // Permanent apps are skipped unless they also carry the assume-managed flag; those
                // go on to the retention check.
                continue;
            }

            var appId = app.Id.FromString();
            if (ShouldRetain(appId))
            {
                continue;
            }

            // User apps are removed under the targeted user's SID, and all others under the system
            // SID.
            string setting = app.UserApp ? targetedUserSid : Sids.GetSystemSid();
            // Queues a silent, forced uninstall that ignores rollback for this app.
            var operationId = await operationQueue.CreateOperationAsync(appId, setting, String.Empty, OperationType.Uninstall, stateStore, OperationFlags.HideNotifications | OperationFlags.IgnoreRollback | OperationFlags.ForceRemoval, false, false).ConfigureAwait(false);

            // An empty operation id means the uninstall was not queued. The loop moves on without
            // setting workToDo.
            if (operationId.IsEmpty())
            {
                Logger.TraceSource.Error($"Failed to queue uninstall for App name: {app.Name}; Is User App: {app.UserApp}; App Id: {appId}");
                continue;
            }
            
            Logger.TraceSource.Information($"Queued uninstall for App name: {app.Name}; Is User App: {app.UserApp}; App Id: {appId}; Operation Id: {operationId}");
            workToDo = true;
        }

        // The queue is started once, after the loop, and only if at least one app was queued.
        if (workToDo && await operationQueue.RunAsync(false).SuppressContextFlow() == false)
        {
            Logger.TraceSource.Error("Failed to schedule the Software Distribution Queue Task");
            return 1;
        }
        return 0;
    }

    //Removes the Agent from the system, honoring KeepApplicationData
    public bool CleanupLanvaRenMDMFolder()
    {
        // Deletes each subfolder of the data folder, and then the base folder only if nothing was
        // kept. AppDeploymentCache is kept under KeepAppData, and Support is kept when
        // UninstallDebug is set. An exception stops the loop, leaves later folders in place and
        // returns false.
        try
        {
            var dataDir = AppDataFolder.GetBasePathStatic();
            if (Directory.Exists(dataDir))
            {
                Logger.TraceSource.Information("LanvaRenMDM exists, deleting now");

                var canDeleteBase = true;
                var dataDirInfo = new DirectoryInfo(dataDir);
                //Delete subdirectories only
                foreach (var subDirInfo in dataDirInfo.EnumerateDirectories())
                {
                    Logger.TraceSource.Information("Processing directory " + subDirInfo.FullName);

                    if (subDirInfo.Name.Equals(SfdConstants.Folder.AppDeploymentCache.ToString()) && stateStore.IsPolicySet(SfdConstants.PolicyNames.KeepAppData, Guid.Empty))
                    {
                        Logger.TraceSource.Information("KeepAppData policy set, not deleting AppDeploymentCache folder");
                        canDeleteBase = false;
                    }
                    else
                    {
                        if (subDirInfo.Name.Equals(SfdConstants.Folder.Support.ToString()))
                        {
                            if (stateStore.HasFlag("UninstallDebug"))
                            {
                                Logger.TraceSource.Information("UninstallDebug set or running a debug build, not deleting Support folder ");
                                canDeleteBase = false;
                                continue;
                            }

                            //disable recorder before we delete the underlying file
                            Logger.RemoveTraceSource(Logger.TraceSource.Name);
                            // The Support folder holds the trace output, so the logger is flushed
                            // and closed before the folder is deleted, which releases the file.
                            Logger.TraceSource.Flush();
                            Logger.TraceSource.Close();
                        }

                        subDirInfo.Delete(true);
                        Logger.TraceSource.Information("Deleted directory " + subDirInfo.FullName);
                    }
                }
                if (canDeleteBase)
                {
                    // A recursive delete also removes loose files at the top level of the data
                    // folder.
                    Directory.Delete(dataDir, true);
                }
            }
            else
            {
                Logger.TraceSource.Information("LanvaRenMDM already deleted");
            }

            return true;
        }
        catch (Exception e)
        {
            Logger.TraceSource.Error($"CleanupLanvaRenMDMFolder err {e}");
            return false;
        }
    }

    //Deletes Registry data used to configure the agent or operations in progress honoring KeepApplicationData
    public bool DeleteRegistryData()
    {
        //Don't cleanup registry if we should keep app info
        if (stateStore.IsPolicySet(SfdConstants.PolicyNames.KeepApps, Guid.Empty))
        {
            // With KeepApps set, the base record survives and only its values and selected stores
            // are removed.
            Logger.TraceSource.Information("KeepApps policy set, cleanup only non app related registry data");
            return DeleteNonAppRegistryData();
        }

        // Without KeepApps, the whole base record is deleted, and any open or delete failure
        // returns false.
        if (!stateStore.OpenBaseRecord(false, out var baseRecord))
        {
            Logger.TraceSource.Error("Failed to open LanvaRenMDM registry record");
            return false;
        }

        using (baseRecord)
        {
            if (!baseRecord.Delete())
            {
                Logger.TraceSource.Error("Failed to delete LanvaRenMDM registry record");
                return false;
            }

            Logger.TraceSource.Information("Successful");
        }
        return true;
    }

    public bool DeleteNonAppRegistryData()
    {
        // Removes every value directly on the base record, then the Common and Queue stores and
        // the default Policy record. Failures in these last three are only logged, and the method
        // still returns true once the record opens.
        if (!stateStore.OpenBaseRecord(false, out var baseRecord))
        {
            Logger.TraceSource.Error("Failed to open LanvaRenMDM registry record");
            return false;
        }
        using (baseRecord)
        {
            foreach (var (name, value) in baseRecord.GetValues())
            {
                Logger.TraceSource.Information("Deleteing name " + name);
                baseRecord.DeleteValue(name);
            }

            //Delete the common store - clears TenantUid, etc
            if (!stateStore.DeleteStore("Common"))
            {
                Logger.TraceSource.Error($"Failed to delete Common store");
            }

            //Delete the queue - report pending app status results
            if (!stateStore.DeleteStore("Queue"))
            {
                Logger.TraceSource.Error($"Failed to delete Queue store");
            }

            if (!stateStore.DeleteRecord("Policy", SfdConstants.StoreNames.Default))
            {
                Logger.TraceSource.Error($"Failed to delete {SfdConstants.StoreNames.Default} record in Policy store");
            }

            Logger.TraceSource.Information("Successful");
        }
        return true;
    }

    /// <summary>
    /// Legacy binaries are removed first, and a failure there returns false before the install
    /// folder is touched. A folder delete failure only warns and the task deletion result is only
    /// logged, so the method returns true unless the legacy step fails or an exception occurs.
    /// </summary>
    public bool DeleteSelf()
    {
        try
        {
            if (!DeleteLegacyBinaries())
            {
                return false;
            }

            // The install folder is taken as the directory of the running entry assembly.
            var install_path = Path.GetDirectoryName(Assembly.GetEntryAssembly()?.Location);
            Logger.TraceSource.Information($"Deleting self. Self Path: '{install_path}'. LanvarenMdm.dll path: '{lastLanvaRenMdmDllPath}'");

            if (!SysIO.DeleteFolderComponent(install_path, true))
            {
                Logger.TraceSource.Warning($"Failed to delete folder: {install_path}");
            }

            Logger.TraceSource.Information("DeleteTasks Sfx tasks if present.");
            bool success = Common.Utils.TaskUtils.DeleteTasks(SfdConstants.Tasks.TasksFolder);
            Logger.TraceSource.Information($"DeleteTasks result: {success}");

            return true;
        }
        catch (Exception ex)
        {
            Logger.TraceSource.Error(ex);
            return false;
        }
    }

    /// <summary>
    /// Returns true if any queued operation has a readable state other than Unstarted or Completed,
    /// or is Unstarted or Completed without either hub-sync flag. For example, a Completed
    /// operation flagged HubAppsSyncNeeded does not block, while one without that flag does. A
    /// missing Queue store does not block.
    /// </summary>
    public bool IsUninstallBlocked()
    {
        if (!stateStore.OpenStore("Queue", true, out var queueStore))
        {
            Logger.TraceSource.Information("Operation queue key not found.");
            return false;
        }

        bool isBlocked = false;
        using (queueStore)
        {
            foreach (var op in queueStore)
            {
                using (op)
                {
                    // A default of -1 marks a state that could not be read, and such operations
                    // are skipped rather than counted as blocking.
                    var state = op.GetValue("ExecutionState", (ExecutionPlanState)(-1));
                    if (state == (ExecutionPlanState)(-1))
                    {
                        //Should never happen, but just in case don't break agent upgrades.
                        Logger.TraceSource.Error($"Error reading 'ExecutionState' for Subkey '{op.Name}'" +
                            "All operations must have an ExecutionState which represents their final state before uninstallation can proceed.");
                        continue;
                    }

                    if (state == ExecutionPlanState.Unstarted || state == ExecutionPlanState.Completed)
                    {
                        var operationFlags = (OperationFlags)op.GetValue("OperationFlags", (uint)0);
                        if (operationFlags.HasFlag(OperationFlags.HubAppsSyncNeeded) ||
                            operationFlags.HasFlag(OperationFlags.HubAppOperationsSyncNeeded))
                        {
                            Logger.TraceSource.Warning("Operation " + op.Name + " is complete and is waiting to sync the data." +
                                "But the hub agent is already uninstalled and sync cannot complete, do not block the uninstallation.");
                            continue;
                        }
                    }
                    isBlocked = true;
                }
            }
        }
        return isBlocked;
    }

    /// <summary>
    /// The field is set only when the lookup returns a non-empty path, so an earlier value stays in
    /// place otherwise.
    /// </summary>
    private bool SaveLanvaRenMDMDll()
    {
        var dllOnDisk = Sys.GetDllPath("{9373DB1D-F6CB-4A66-BD39-ABFEB3A5B523}");
        if (!dllOnDisk.IsNullOrEmpty())
        {
            Logger.TraceSource.Information("LanvarenMdm.dll path saved: " + dllOnDisk);
            lastLanvaRenMdmDllPath = dllOnDisk;
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Returns false only when an exception occurs. Individual file deletions are not checked.
    /// </summary>
    private bool DeleteLegacyBinaries()
    {
        try
        {
            Logger.TraceSource.Information("Deleting legacy binaries.");
            string? dllDir = null;
            if (lastLanvaRenMdmDllPath.IsNullOrEmpty())
            {
                Logger.TraceSource.Information("LanvaRenMdm.dll not currently registered.");
            }
            else
            {
                dllDir = Path.GetDirectoryName(lastLanvaRenMdmDllPath);
                var stopwatch = new Stopwatch();
                stopwatch.Start();
                //Our regserver unregister may time out - especially if the user hasn't restarted the machine yet.
                while (stopwatch.Elapsed.TotalMilliseconds <  30 * 1000 && !SysIO.DeleteFileComponent(lastLanvaRenMdmDllPath, false))
                {
                    Logger.TraceSource.Information("Waiting up to 30 seconds for LanvaRenMdm.dll to be deleted.");

                    //TaskExtensions.Blocking.Delay has a bug that makes it block indefinitely, wait for it.
                    Task.Delay(1000).ConfigureAwait(false).GetAwaiter().GetResult();
                }

                // The companion executables are removed from the same folder as the saved DLL.
                _ = SysIO.DeleteFileComponent(Path.Combine(dllDir, "DeployCmd.exe"), false);
                _ = SysIO.DeleteFileComponent(Path.Combine(dllDir, "AWSurrogate.exe"), false);
            }

            //Cleanup legacy File Names
            //These may or may not have been loaded via the lastLanvarenMdmDllPath - so double check
            if (dllDir is null || dllDir.IsNullOrEmpty() || !dllDir.Equals(system32Path, StringComparison.OrdinalIgnoreCase))
            {
                _ = SysIO.DeleteFileComponent(Path.Combine(system32Path, "LanvaRenMdm.dll"), false);
                _ = SysIO.DeleteFileComponent(Path.Combine(system32Path, "DeployCmd.exe"), false);
                _ = SysIO.DeleteFileComponent(Path.Combine(system32Path, "AWSurrogate.exe"), false);
            }
            return true;
        }
        catch (Exception ex)
        {
            Logger.TraceSource.Error(ex);
        }
        return false;
    }

    private void DeleteSymbolicLinks()
    {
        //Older versions of agent used to drop symbollinks here and sometimes they stick around
        var linkPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "EvteTo", "sfdagent");
        // The path is deleted only if it exists as a symbolic link. The non-recursive delete
        // removes the link itself.
        if (FileUtils.SymbolicLinkExists(linkPath, true))
        {
            Directory.Delete(linkPath);
        }
    }

    /// <summary>
    /// Checks in order: patches are always kept, then the per-app KeepOnEnterpriseWipe policy, then
    /// the global KeepApps value, then Windows Server keeps the app, otherwise the app is removed.
    /// For example, a per-app false overrides a global KeepApps true, so that app is removed.
    /// </summary>
    private bool ShouldRetain(Guid appId)
    {
        if (deploymentObjectCache.IsPatch(appId))
        {
            Logger.TraceSource.Information($"Patch {appId} will always be retained during wipe");
            return true;
        }

        if (stateStore.GetPolicyValue("KeepApp.KeepOnEnterpriseWipe", appId, out var keepOnEnterpriseWipe))
        {
            Logger.TraceSource.Information($"App {appId}: KeepAppOnEnterpriseWipe Flag is configured to {keepOnEnterpriseWipe}");
            return keepOnEnterpriseWipe;
        }

        if (isKeepAppsConfigured)
        {
            Logger.TraceSource.Information($"App {appId}: KeepApps Flag is globally set to {keepApps} for wipe command");
            return keepApps;
        }

        if (isWindowsServer)
        {
            Logger.TraceSource.Information($"App {appId}: retaining on Windows Server for wipe command.");
            return true;
        }

        Logger.TraceSource.Information($"App {appId}: not retaining application by default on desktop for wipe command.");
        return false;
    }
}
