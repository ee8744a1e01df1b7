/*
 * Applies and removes a per-user lock by writing TouchGate=0 and DisableTaskMgr=1 into the
 * logged-on user's hive under HKEY_USERS. Before writing, it snapshots the earlier values into a
 * backup subkey so that removal can put them back. SetLockdownAsync runs one call at a time behind
 * a single-slot semaphore, resolves the user SID and hands off to ApplyForUser. ApplyForUser finds
 * the hive root, loading the hive for the call if needed, and unloads only a hive it loaded
 * itself. Enabling captures state once, sets both values and rolls back if either write fails.
 * Disabling restores from the backup. Failures are logged and reported as false rather than
 * thrown.
 */
namespace VELVEREN.Win32.Utilities.FocusedEnrollment
{
    using System;
    using System.Globalization;
    using System.Threading;
    using System.Threading.Tasks;

    using VELVEREN.Win32.Utilities.GenericHelper;
    using VELVEREN.Win32.Utilities.RegistryManager;
    using Microsoft.Extensions.Logging;
    using Microsoft.Win32;

    /// <summary>
    /// Default implementation of <see cref="IFocusedEnrollmentLockdownService"/>.
    /// 
    /// Uses <c>HKU\{userSid}</c> (loading the hive when it is not loaded yet), sets
    /// values, unloads only if this code loaded the hive.
    /// </summary>
    public class FocusedEnrollmentLockdownService : IFocusedEnrollmentLockdownService, IDisposable
    {
        /// <summary>
        /// Value under the Wisp\Touch subkey; lockdown writes 0 to it.
        /// </summary>
        private const string TouchGateValueName = "TouchGate";

        /// <summary>
        /// Value under Policies\System; lockdown writes 1 to it.
        /// </summary>
        private const string DisableTaskMgrValueName = "DisableTaskMgr";

        /// <summary>
        /// {0} receives the hive root, which is the SID or a loaded hive name, giving a path
        /// relative to HKEY_USERS where the snapshot lives.
        /// </summary>
        private const string BackupSubKeyFormat = "{0}\\Software\\Renvivan\\EvviNo\\PeoLockdownBackup";

        /// <summary>
        /// A DWORD whose presence means a snapshot exists; it blocks re-capture and is required
        /// before any restore happens.
        /// </summary>
        private const string BackupMarkerValueName = "AgentAppliedLockdown";

        /// <summary>
        /// The prefixes are joined with the suffixes below to form backup value names, e.g.
        /// "TouchGate" + "_Existed" gives "TouchGate_Existed".
        /// </summary>
        private const string TouchBackupPrefix = "TouchGate";

        private const string TaskManagerBackupPrefix = "DisableTaskMgr";

        /// <summary>
        /// A DWORD flag: 1 when the original value was present, 0 when it was absent.
        /// </summary>
        private const string BackupExistedSuffix = "_Existed";

        /// <summary>
        /// Holds a copy of the original data, written with its original registry kind.
        /// </summary>
        private const string BackupValueSuffix = "_Value";

        /// <summary>
        /// Users hive registry view (64-bit on 64-bit machines).
        /// </summary>
        private static readonly RegistryView UsersRegistryView =
            Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;

        private readonly IRegistryManager registryManager;

        private readonly IUserRegistryLoader userRegistryLoader;

        private readonly IHelper helper;

        private readonly ILogger<FocusedEnrollmentLockdownService> logger;

        /// <summary>
        /// A single slot, so concurrent SetLockdownAsync calls cannot interleave capture, set and
        /// restore on the same hive.
        /// </summary>
        private readonly SemaphoreSlim lockdownGate = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Initializes a new instance of the <see cref="FocusedEnrollmentLockdownService"/> class.
        /// </summary>
        /// <param name="registryManager">Registry manager.</param>
        /// <param name="userRegistryLoader">User registry loader.</param>
        /// <param name="helper">Helper used to resolve the logged-on user SID.</param>
        /// <param name="logger">Logger.</param>
        public FocusedEnrollmentLockdownService(
            IRegistryManager registryManager,
            IUserRegistryLoader userRegistryLoader,
            IHelper helper,
            ILogger<FocusedEnrollmentLockdownService> logger)
        {
            this.registryManager = registryManager;
            this.userRegistryLoader = userRegistryLoader;
            this.helper = helper;
            this.logger = logger;
        }

        /// <summary>
        /// Applies or removes PEO Focused Enrollment lockdown for the logged-on user.
        /// Resolves the user SID via <see cref="IHelper.GetCurrentUserSidAsync"/>.
        /// </summary>
        public async Task<bool> SetLockdownAsync(bool enableLockdown)
        {
            // Acquired before the try, so the finally releases only a slot that was actually
            // taken.
            await this.lockdownGate.WaitAsync().ConfigureAwait(false);
            try
            {
                // A null or blank SID means there is no user to act on, and false is returned
                // without touching the registry.
                var userSid = await this.helper.GetCurrentUserSidAsync().ConfigureAwait(false);
                if (string.IsNullOrWhiteSpace(userSid))
                {
                    this.logger.LogWarning(
                        "[PEO Lockdown] No logged-on user SID resolved; cannot {Action} touch/Task Manager lockdown.",
                        enableLockdown ? "apply" : "remove");
                    return false;
                }

                // ApplyForUser is synchronous and runs entirely while the gate is held.
                return this.ApplyForUser(userSid, enableLockdown);
            }
            catch (Exception exception)
            {
                // Any exception from the SID lookup or from ApplyForUser becomes false here; the
                // gate is still released in the finally.
                this.logger.LogError(
                    exception,
                    "[PEO Lockdown] Failed to {Action} lockdown.",
                    enableLockdown ? "apply" : "remove");
                return false;
            }
            finally
            {
                this.lockdownGate.Release();
            }
        }

        /// <summary>
        /// Releases semaphore resources.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose pattern implementation.
        /// </summary>
        /// <param name="disposing">True when disposing managed resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The semaphore is the only resource this class disposes.
                this.lockdownGate.Dispose();
            }
        }

        /// <summary>
        /// Applies or removes lockdown values for the specified user hive.
        /// </summary>
        /// <param name="userSid">User SID.</param>
        /// <param name="enableLockdown">True to apply lockdown, false to remove it.</param>
        /// <returns>True when all requested registry changes succeeded.</returns>
        private bool ApplyForUser(string userSid, bool enableLockdown)
        {
            // Stays null unless ResolveHiveRoot loaded the hive during this call; the finally uses
            // it to decide whether to unload.
            string loadedHiveName = null;
            try
            {
                var hiveRoot = this.ResolveHiveRoot(userSid, out loadedHiveName);
                if (string.IsNullOrWhiteSpace(hiveRoot))
                {
                    this.logger.LogWarning("[PEO Lockdown] Could not resolve user registry hive for SID {Sid}.", userSid);
                    return false;
                }

                bool touchOk = false, taskMgrOk = false;

                if (enableLockdown)
                {
                    // The snapshot must exist before anything is written; otherwise a later
                    // restore would have nothing to put back.
                    if (!this.CaptureOriginalState(hiveRoot))
                    {
                        this.logger.LogWarning(
                            "[PEO Lockdown] Aborting lockdown for SID {Sid}; original state could not be captured.",
                            userSid);
                        return false;
                    }

                    // Example: for hive root S-1-5-21-X this writes
                    // HKEY_USERS\S-1-5-21-X\Software\Microsoft\Wisp\Touch\TouchGate = 0, creating
                    // the subkey if needed.
                    touchOk = this.SetLockValue(
                        hiveRoot,
                        @"{0}\Software\Microsoft\Wisp\Touch",
                        TouchGateValueName,
                        0);

                    taskMgrOk = this.SetLockValue(
                        hiveRoot,
                        @"{0}\Software\Microsoft\Windows\CurrentVersion\Policies\System",
                        DisableTaskMgrValueName,
                        1);

                    // If only one write succeeded, the restore undoes whatever was written; its
                    // own result is ignored and the call reports false.
                    if (!(touchOk && taskMgrOk))
                    {
                        this.logger.LogWarning(
                            "[PEO Lockdown] Partial lockdown for SID {Sid} (Touch={TouchOk}, TaskManager={TaskManagerOk}); rolling back.",
                            userSid,
                            touchOk,
                            taskMgrOk);
                        this.RestoreOriginalState(hiveRoot);
                        return false;
                    }
                }
                else
                {
                    // A single restore covers both values, so both flags share its result.
                    taskMgrOk = touchOk = this.RestoreOriginalState(hiveRoot);
                }

                this.logger.LogInformation(
                    "[PEO Lockdown] {Action} complete for SID {Sid}. Touch={TouchOk}, TaskManager={TaskManagerOk}.",
                    enableLockdown ? "Disable" : "Restore",
                    userSid,
                    touchOk,
                    taskMgrOk);

                return touchOk && taskMgrOk;
            }
            finally
            {
                // Only a hive loaded in this call is unloaded; a hive that was already loaded
                // stays in place. An unload failure is logged and does not change the returned
                // result.
                if (!string.IsNullOrWhiteSpace(loadedHiveName))
                {
                    try
                    {
                        this.userRegistryLoader.Unload(loadedHiveName);
                    }
                    catch (Exception exception)
                    {
                        this.logger.LogWarning(
                            exception,
                            "[PEO Lockdown] Failed to unload user hive {Hive}.",
                            loadedHiveName);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the subkey name under HKEY_USERS to work in. If HKEY_USERS\{sid} opens, the hive
        /// is already loaded, so the SID is returned and loadedHiveName stays null. Otherwise the
        /// loader is asked to load the hive, and its name is both returned and recorded for
        /// unloading. Returns an empty string when both attempts fail.
        /// </summary>
        private string ResolveHiveRoot(string userSid, out string loadedHiveName)
        {
            loadedHiveName = null;

            // The key is opened only to test whether it exists, and is disposed at once.
            using (var loadedHive = this.registryManager.HkeyUsersOpenSubKey(userSid))
            {
                if (loadedHive != null)
                {
                    return userSid;
                }
            }

            var hiveName = this.userRegistryLoader.LoadUserReg(userSid);
            if (!string.IsNullOrWhiteSpace(hiveName))
            {
                loadedHiveName = hiveName;
                return hiveName;
            }

            return string.Empty;
        }

        /// <summary>
        /// Writes one DWORD, creating the subkey if it is missing; a null key or any exception
        /// gives false instead of throwing.
        /// </summary>
        private bool SetLockValue(string hiveRoot, string subKeyFormat, string valueName, int value)
        {
            var subKeyPath = string.Format(CultureInfo.InvariantCulture, subKeyFormat, hiveRoot);

            try
            {
                // The base key uses the view chosen by UsersRegistryView, the same one capture and
                // restore use, so all three act on the same keys.
                using (var users = this.registryManager.OpenBaseKey(RegistryHive.Users, UsersRegistryView))
                using (var subKey = this.registryManager.CreateSubKey(users, subKeyPath, true))
                {
                    if (subKey == null)
                    {
                        this.logger.LogWarning(
                            "[PEO Lockdown] Failed to open registry subkey {SubKey}.",
                            subKeyPath);
                        return false;
                    }

                    this.registryManager.SetValue(subKey, valueName, value, RegistryValueKind.DWord);
                    return true;
                }
            }
            catch (Exception exception)
            {
                this.logger.LogError(
                    exception,
                    "[PEO Lockdown] Failed to set {Value} at {SubKey}.",
                    valueName,
                    subKeyPath);
                return false;
            }
        }

        /// <summary>
        /// Snapshots existing <c>TouchGate</c> and <c>DisableTaskMgr</c> values into the agent backup
        /// subkey (only once per hive — first lockdown wins).
        /// </summary>
        private bool CaptureOriginalState(string hiveRoot)
        {
            var backupSubKey = string.Format(CultureInfo.InvariantCulture, BackupSubKeyFormat, hiveRoot);

            try
            {
                using (var users = this.registryManager.OpenBaseKey(RegistryHive.Users, UsersRegistryView))
                using (var backup = this.registryManager.CreateSubKey(users, backupSubKey, true))
                {
                    if (backup == null)
                    {
                        this.logger.LogWarning(
                            "[PEO Lockdown] Failed to open backup subkey {SubKey}.",
                            backupSubKey);
                        return false;
                    }

                    // The marker means an earlier enable already captured the originals. Without
                    // this check, a second enable would record the lockdown values (TouchGate=0,
                    // DisableTaskMgr=1) as the originals.
                    if (this.registryManager.HasValue(backup, BackupMarkerValueName))
                    {
                        this.logger.LogInformation(
                            "[PEO Lockdown] Existing lockdown backup found for hive {Hive}; preserving original capture.",
                            hiveRoot);
                        return true;
                    }

                    this.CaptureValue(
                        users,
                        backup,
                        @"{0}\Software\Microsoft\Wisp\Touch",
                        TouchGateValueName,
                        TouchBackupPrefix,
                        hiveRoot);

                    this.CaptureValue(
                        users,
                        backup,
                        @"{0}\Software\Microsoft\Windows\CurrentVersion\Policies\System",
                        DisableTaskMgrValueName,
                        TaskManagerBackupPrefix,
                        hiveRoot);

                    // The marker is written last. If capture throws partway, no marker exists, and
                    // the next enable captures again from scratch.
                    this.registryManager.SetValue(backup, BackupMarkerValueName, 1, RegistryValueKind.DWord);
                    return true;
                }
            }
            catch (Exception exception)
            {
                this.logger.LogError(
                    exception,
                    "[PEO Lockdown] Failed to capture original state into {SubKey}.",
                    backupSubKey);
                return false;
            }
        }

        /// <summary>
        /// Records whether the value existed; if it did, also copies its data and kind. Example:
        /// when TouchGate is absent, only TouchGate_Existed=0 is written and no TouchGate_Value is
        /// created.
        /// </summary>
        private void CaptureValue(
            RegistryKey usersBase,
            RegistryKey backupKey,
            string subKeyFormat,
            string valueName,
            string backupPrefix,
            string hiveRoot)
        {
            var sourceSubKey = string.Format(CultureInfo.InvariantCulture, subKeyFormat, hiveRoot);

            using (var source = this.registryManager.OpenSubKey(usersBase, sourceSubKey))
            {
                // A missing source subkey is treated the same as a missing value.
                var existed = source != null && this.registryManager.HasValue(source, valueName);
                this.registryManager.SetValue(
                    backupKey,
                    backupPrefix + BackupExistedSuffix,
                    existed ? 1 : 0,
                    RegistryValueKind.DWord);

                if (existed)
                {
                    var originalValue = this.registryManager.GetValue(source, valueName);
                    var originalKind = this.registryManager.GetValueKind(source, valueName);
                    this.registryManager.SetValue(backupKey, backupPrefix + BackupValueSuffix, originalValue, originalKind);
                }
            }
        }

        /// <summary>
        /// With no backup key or no marker, returns true and changes nothing, so a disable without
        /// a prior enable counts as success. Otherwise it restores both values and deletes the
        /// backup tree only when both succeed.
        /// </summary>
        private bool RestoreOriginalState(string hiveRoot)
        {
            var backupSubKey = string.Format(CultureInfo.InvariantCulture, BackupSubKeyFormat, hiveRoot);

            try
            {
                using (var users = this.registryManager.OpenBaseKey(RegistryHive.Users, UsersRegistryView))
                {
                    bool touchRestored, taskMgrRestored;

                    // Opened writable but not created, so a missing backup stays missing.
                    using (var backup = this.registryManager.OpenSubKey(users, backupSubKey, true))
                    {
                        if (backup == null || !this.registryManager.HasValue(backup, BackupMarkerValueName))
                        {
                            this.logger.LogInformation(
                                "[PEO Lockdown] No lockdown backup found for hive {Hive}; leaving touch and Task Manager values unchanged.",
                                hiveRoot);
                            return true;
                        }

                        touchRestored = this.RestoreValue(
                            users,
                            backup,
                            @"{0}\Software\Microsoft\Wisp\Touch",
                            TouchGateValueName,
                            TouchBackupPrefix,
                            hiveRoot);

                        // Task Manager is restored even if the touch restore failed, because each
                        // value is handled on its own.
                        taskMgrRestored = this.RestoreValue(
                            users,
                            backup,
                            @"{0}\Software\Microsoft\Windows\CurrentVersion\Policies\System",
                            DisableTaskMgrValueName,
                            TaskManagerBackupPrefix,
                            hiveRoot);
                    }

                    // Deletion runs after the backup key handle has been disposed by the using
                    // block above.
                    if (touchRestored && taskMgrRestored)
                    {
                        // Full restore only: remove the PEO backup subkey. Keep the marker on partial
                        // failure so a later call can retry without re-snapshotting.
                        this.registryManager.DeleteSubKeyTree(users, backupSubKey, false);
                    }
                    else
                    {
                        this.logger.LogWarning(
                            "[PEO Lockdown] Partial restore for hive {Hive} (Touch={TouchOk}, TaskManager={TaskManagerOk}); preserving backup for a later retry.",
                            hiveRoot,
                            touchRestored,
                            taskMgrRestored);
                    }

                    return touchRestored && taskMgrRestored;
                }
            }
            catch (Exception exception)
            {
                this.logger.LogError(
                    exception,
                    "[PEO Lockdown] Failed to restore original state for hive {Hive}.",
                    hiveRoot);
                return false;
            }
        }

        /// <summary>
        /// When Existed is 1, writes the saved data back with the saved kind, creating the subkey
        /// if needed. Otherwise the lockdown itself created the value, so the value is deleted and
        /// the subkey is left in place.
        /// </summary>
        private bool RestoreValue(
            RegistryKey usersBase,
            RegistryKey backupKey,
            string subKeyFormat,
            string valueName,
            string backupPrefix,
            string hiveRoot)
        {
            var targetSubKey = string.Format(CultureInfo.InvariantCulture, subKeyFormat, hiveRoot);

            try
            {
                // Only exactly 1 counts as existed; a missing flag reads the default 0 and leads
                // to the delete path.
                var existed = this.registryManager.GetValue<int>(
                    backupKey,
                    backupPrefix + BackupExistedSuffix,
                    default(int)) == 1;

                if (existed)
                {
                    using (var target = this.registryManager.CreateSubKey(usersBase, targetSubKey, true))
                    {
                        if (target == null)
                        {
                            this.logger.LogWarning(
                                "[PEO Lockdown] Failed to open registry subkey {SubKey} for restore.",
                                targetSubKey);
                            return false;
                        }

                        var originalValue = this.registryManager.GetValue(backupKey, backupPrefix + BackupValueSuffix);
                        var originalKind = this.registryManager.GetValueKind(backupKey, backupPrefix + BackupValueSuffix);
                        this.registryManager.SetValue(target, valueName, originalValue, originalKind);
                        return true;
                    }
                }

                // Reached only when the value did not exist originally; if the target subkey is
                // absent, there is nothing to delete.
                using (var target = this.registryManager.OpenSubKey(usersBase, targetSubKey, true))
                {
                    if (target != null)
                    {
                        this.registryManager.DeleteValue(target, valueName, false);
                    }
                }

                return true;
            }
            catch (Exception exception)
            {
                // Any failure is logged and reported as false, so RestoreOriginalState keeps the
                // backup for a later retry.
                this.logger.LogError(
                    exception,
                    "[PEO Lockdown] Failed to restore {Value} at {SubKey}.",
                    valueName,
                    targetSubKey);
                return false;
            }
        }
    }
}
