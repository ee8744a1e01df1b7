/*
 * Opens, creates, copies, moves and deletes agent state records under the
 * Software\LanvaRenMDM\AppDeploymentAgent registry key, each handed out as an IStateRecord backed
 * by RegistryRecord. Every public open except OpenVolatileRecord goes through the private Open.
 * For writable access, Open first runs SanitizeRegistryPermissions once per process, gated by the
 * static firstRun flag. It then builds a security descriptor for the ACL user that GetAclUser
 * derives from the store name GetStoreName extracts. Sanitizing resets the base keys through
 * ResetRegistryPermissions, then reapplies per-store ACLs through UpdateStorePermissions for every
 * store found.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using EvviNo.Hub.SfdAgent.Diagnostics;
using System.Collections.Generic;
using EvviNo.Hub.SfdAgent.Interop.Windows;
using EvviNo.Hub.SfdAgent.Security;

namespace EvviNo.Hub.SfdAgent.Configuration
{
    public class StateStore : IStateStore
    {
        /// <summary>
        /// Static, so one flag is shared by every StateStore in the process. It stays true until a
        /// sanitize pass succeeds, so a failed pass is retried on the next writable open, and that
        /// open fails.
        /// </summary>
        private static bool firstRun = true;

        private readonly IAccessControl accessControl;
        private readonly IAdvApi32 advApi32Wrapper;
        private readonly IWindowsIdentity windowsIdentity;

        public StateStore(IAccessControl accessControl, IAdvApi32 advApi32Wrapper, IWindowsIdentity windowsIdentity)
        {
            this.accessControl = accessControl;
            this.advApi32Wrapper = advApi32Wrapper;
            this.windowsIdentity = windowsIdentity;
        }

        /// <summary>
        /// Setting true makes the next writable Open run SanitizeRegistryPermissions again.
        /// </summary>
        public static void SetFirstRun(bool isFirstRun)
        {
            firstRun = isFirstRun;
        }

        /// <summary>
        /// Maps a store name to the SID its ACL should grant. AppManifests, Queue and the string
        /// from Sids.GetSystemSid() map to Interactive. Any other name starting with S- is parsed
        /// as a SID string, so a store named after a user's SID grants that user. Anything else,
        /// including an unparsable SID string, gives false with sid null. name must not be null,
        /// since StartsWith is called on it.
        /// </summary>
        public static bool GetAclUser(string name, out SecurityIdentifier sid)
        {
            if (name == "AppManifests" || name == "Queue" || name == Sids.GetSystemSid())
            {
                // Interactive user represents [logged on users + SYSTEM]
                sid = Sids.Interactive;
                return true;
            }

            if (name.StartsWith("S-"))
            {
                if (Sids.GetSid(name, out sid))
                {
                    return true;
                }

                Logger.TraceSource.Warning($"SidStringToCSid failed ({name})");
            }

            sid = null;
            return false;
        }

        /// <summary>
        /// Returns the first path segment below the AppDeploymentAgent base, using an ordinal,
        /// case-sensitive prefix match. For example,
        /// Software\LanvaRenMDM\AppDeploymentAgent\Queue\item and ...\AppDeploymentAgent\Queue both
        /// give Queue. The bare base path, null, empty or any path outside the base gives an empty
        /// string.
        /// </summary>
        public static string GetStoreName(string path)
        {
            if (path == null || path.Length == 0)
            {
                return string.Empty;
            }

            int basePathLen = "Software\\LanvaRenMDM\\AppDeploymentAgent\\".Length;

            if (path.IndexOf("Software\\LanvaRenMDM\\AppDeploymentAgent\\", StringComparison.Ordinal) == 0)
            {
                // The search starts just past the prefix, so a match is at least basePathLen and
                // slash > 0 only means a further separator exists.
                int slash = path.IndexOf("\\", basePathLen, StringComparison.Ordinal);
                if (slash > 0)
                {
                    return path.Substring(basePathLen, slash - basePathLen);
                }

                return path.Substring(basePathLen);
            }

            return string.Empty;
        }

        /// <summary>
        /// Opens writable without create, so this can trigger the first-run sanitize pass; a store
        /// that cannot be opened counts as already deleted and returns true.
        /// </summary>
        public bool DeleteStore(string store)
        {
            if (!OpenStore(store, false, false, out IStateRecord record))
            {
                return true;
            }

            using (record)
            {
                return record.Delete();
            }
        }

        /// <summary>
        /// As in DeleteStore, failing to open the store reports success; otherwise the child
        /// delete's own result is returned.
        /// </summary>
        public bool DeleteRecord(string store, string recordName)
        {
            if (!OpenStore(store, false, false, out IStateRecord record))
            {
                return true;
            }

            using (record)
            {
                return record.DeleteRecord(recordName);
            }
        }

        /// <summary>
        /// Opens Software\LanvaRenMDM itself; a writable open here hands the ACL lookup an empty
        /// store name, since the path lies outside the AppDeploymentAgent base.
        /// </summary>
        public bool OpenBaseRecord(bool readOnly, out IStateRecord record)
        {
            return Open("Software", "LanvaRenMDM", readOnly, false, out record);
        }

        /// <summary>
        /// If the read-only open fails, rec is null and &amp;&amp; short-circuits; using on a null
        /// reference is allowed, so the method just returns false.
        /// </summary>
        public bool HasStore(string name)
        {
            bool has = OpenRecord(out IStateRecord rec) && rec.HasRecord(name);
            using (rec)
            {
                return has;
            }
        }

        /// <summary>
        /// The base path already ends in a backslash, so Open adds no separator before name.
        /// </summary>
        public bool OpenStore(string name, bool readOnly, out IStateRecord record)
        {
            return Open("Software\\LanvaRenMDM\\AppDeploymentAgent\\", name, readOnly, false, out record);
        }

        public bool OpenStore(string name, bool readOnly, bool create, out IStateRecord record)
        {
            return Open("Software\\LanvaRenMDM\\AppDeploymentAgent\\", name, readOnly, create, out record);
        }

        public bool OpenOrCreateStore(string name, out IStateRecord record)
        {
            return Open("Software\\LanvaRenMDM\\AppDeploymentAgent\\", name, false, true, out record);
        }

        public bool OpenRecord(out IStateRecord record)
        {
            return Open("Software\\LanvaRenMDM\\", "AppDeploymentAgent", true, false, out record);
        }

        /// <summary>
        /// The parent path has no trailing backslash, so Open inserts one; GetStoreName then yields
        /// name, which decides the ACL user for the child record.
        /// </summary>
        public bool OpenRecord(string name, string childRecordName, bool readOnly, out IStateRecord record)
        {
            return Open("Software\\LanvaRenMDM\\AppDeploymentAgent\\" + name, childRecordName, readOnly, false, out record);
        }

        public bool OpenRecord(string name, string childRecordName, bool readOnly, bool create, out IStateRecord record)
        {
            return Open("Software\\LanvaRenMDM\\AppDeploymentAgent\\" + name, childRecordName, readOnly, create, out record);
        }

        public bool OpenOrCreateRecord(string name, string childRecordName, out IStateRecord record)
        {
            return Open("Software\\LanvaRenMDM\\AppDeploymentAgent\\" + name, childRecordName, false, true, out record);
        }

        /// <summary>
        /// Bypasses Open, so there is no first-run sanitize pass, no security descriptor and no
        /// Exists check; it returns true whether or not the key is there.
        /// </summary>
        public bool OpenVolatileRecord(string name, string childRecordName, out IStateRecord record)
        {
            record = new RegistryRecord(
                this.accessControl,
                this.advApi32Wrapper,
                "Software\\LanvaRenMDM\\AppDeploymentAgent\\" + name,
                childRecordName,
                false, // readOnly
                false, // create
                null,  // registrySecurity
                true); // volatileOption
            return true;
        }

        /// <summary>
        /// Copies the record into the destination store, which is opened or created, then deletes
        /// the source. The source is deleted only after AddRecord succeeds, so a failed add leaves
        /// it in place. True is returned whatever Delete reports.
        /// </summary>
        public bool MoveRecord(IStateRecord sourceStore, string destStoreName, string recordName)
        {
            Logger.TraceSource.Information("Moving " + recordName + " from store " + sourceStore.Name + " to " + destStoreName);

            if (OpenOrCreateStore(destStoreName, out IStateRecord destStore))
            {
                using (destStore)
                {
                    if (sourceStore.GetRecord(recordName, false, out IStateRecord record))
                    {
                        if (!destStore.AddRecord(record))
                        {
                            record.Dispose();
                            return false;
                        }

                        record.Delete();
                        record.Dispose();

                        return true;
                    }

                    Logger.TraceSource.Warning($"Source record not found. Store: {sourceStore.Path}\\{recordName}");
                    return false;
                }
            }

            Logger.TraceSource.Warning($"OpenOrCreateStore failed. Store: {destStoreName}");
            return false;
        }

        /// <summary>
        /// Same flow as MoveRecord without the delete; the using block disposes the source record
        /// whatever AddRecord returns.
        /// </summary>
        public bool CopyRecord(IStateRecord sourceStore, string destStoreName, string recordName)
        {
            Logger.TraceSource.Information("Copying " + recordName + " from store " + sourceStore.Name + " to " + destStoreName);

            if (OpenOrCreateStore(destStoreName, out IStateRecord destStore))
            {
                using (destStore)
                {
                    if (sourceStore.GetRecord(recordName, false, out IStateRecord record))
                    {
                        using (record)
                        {
                            return destStore.AddRecord(record);
                        }
                    }

                    Logger.TraceSource.Warning($"Source record not found. Store: {sourceStore.Path}\\{recordName}");
                    return false;
                }
            }

            Logger.TraceSource.Warning($"OpenOrCreateStore failed. Store: {destStoreName}");
            return false;
        }

        /// <summary>
        /// Proceeds only when running as SYSTEM or an administrator. Order: reset the base keys,
        /// give AppManifests and Queue Interactive access, then walk every child of
        /// AppDeploymentAgent. A SID-named store gets that SID, or Interactive for a system SID.
        /// Step failures are only logged; finishing the walk returns true and any exception returns
        /// false.
        /// </summary>
        public bool SanitizeRegistryPermissions()
        {
            try
            {
                // Call made to determine whether CurrentUser is SYSTEM or has admin rights, otherwise exit
                if (!this.windowsIdentity.GetCurrentProcessSid(out SecurityIdentifier currentSid))
                {
                    Logger.TraceSource.Warning("Failed to determine process sid. Unable to sanitize registry permissions.");
                    return false;
                }

                if (!currentSid.IsSystemSid() && !this.windowsIdentity.IsRunningAsAdministrator())
                {
                    Logger.TraceSource.Warning($"User {currentSid.Value} is neither System nor Admin. Unable to sanitize registry permissions.");
                    return false;
                }

                Logger.TraceSource.Information("User is System or Admin, Sanitizing registry permissions.");

                // Fetched before the resets; it serves only as the descriptor if the
                // AppDeploymentAgent key has to be created for the enumeration below.
                if (!this.accessControl.GetRegistrySecurity(true, out RegistrySecurity localMachineSecurity))
                {
                    Logger.TraceSource.Warning("Failed GetRegistrySecurity. Unable to sanitize registry permissions.");
                    return false;
                }

                if (!ResetRegistryPermissions())
                {
                    Logger.TraceSource.Warning("ResetRegistryPermissions failed.");
                }

                // UpdateStorePermissions creates these two stores if absent, so they exist before
                // any writable open targets them.
                if (!UpdateStorePermissions("AppManifests", Sids.Interactive))
                {
                    Logger.TraceSource.Warning("UpdateStorePermissions(AppManifests, Interactive) failed.");
                }

                if (!UpdateStorePermissions("Queue", Sids.Interactive))
                {
                    Logger.TraceSource.Warning("UpdateStorePermissions(Queue, Interactive) failed.");
                }

                using (RegistryRecord appStore = new RegistryRecord(this.accessControl, this.advApi32Wrapper,"Software\\LanvaRenMDM\\", "AppDeploymentAgent", false, true, localMachineSecurity, false))
                {
                    IEnumerable<IStateRecord> subRecords = appStore.GetRecords(false);
                    foreach (IStateRecord record in subRecords)
                    {
                        using (record)
                        {
                            // Names starting with S- are treated as per-user stores; an unparsable
                            // one is logged and left unchanged, as are children that are neither
                            // SID stores nor AppManifests or Queue.
                            if (record.Name.StartsWith("S-"))
                            {
                                if (!Sids.GetSid(record.Name, out SecurityIdentifier sid))
                                {
                                    Logger.TraceSource.Error("Failed to parse Sid: " + record.Name + ".");
                                }
                                else if (sid.IsSystemSid())
                                {
                                    this.UpdateStorePermissions(record.Name, Sids.Interactive);
                                }
                                else
                                {
                                    this.UpdateStorePermissions(record.Name, sid);
                                }
                            }
                            else if (record.Name == "AppManifests" || record.Name == "Queue")
                            {
                                this.UpdateStorePermissions(record.Name, Sids.Interactive);
                            }
                        }
                    }

                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
            }

            return false;
        }

        /// <summary>
        /// Writable opens run the one-time sanitize pass, resolve the store's ACL user, and pass
        /// the resulting descriptor and the create flag to RegistryRecord. Read-only opens skip all
        /// of that and never create. Success requires the key to exist afterwards; a missing key or
        /// any exception gives false with record null.
        /// </summary>
        private bool Open(string parentPath, string name, bool readOnly, bool create, out IStateRecord record)
        {
            try
            {
                // Only write to registry if cache write access is not readOnly
                if (!readOnly)
                {
                    // During first cache write access, set Acls (only performed once)
                    if (firstRun)
                    {
                        if (!this.SanitizeRegistryPermissions())
                        {
                            Logger.TraceSource.Error("SanitizeRegistryPermissions failed.");
                            record = null;
                            return false;
                        }

                        SetFirstRun(false);
                    }

                    // Use backslash only when required (parentPath is an empty string or path + "\"), 
                    // surrounding function calls already add backslash in some cases
                    string separator = parentPath.EndsWith("\\") ? string.Empty : "\\";
                    // Example: parentPath Software\LanvaRenMDM\AppDeploymentAgent\Queue with name
                    // \item gives ...\Queue\item, since the leading backslash is trimmed. fullPath
                    // only feeds the ACL lookup; RegistryRecord still gets parentPath and name
                    // separately.
                    string fullPath = parentPath + separator + name.TrimStart(new[] { '\\' });

                    // When no ACL user is found, accessUser stays null and that null is passed on
                    // to GetRegistrySecurity.
                    if (!GetAclUser(GetStoreName(fullPath), out SecurityIdentifier accessUser))
                    {
                        // No Acl users found for this store, using generic Acls (app user)
                        Logger.TraceSource.Information($"No Acl Users: GetAclUser({fullPath}).");
                    }

                    if (!this.accessControl.GetRegistrySecurity(accessUser, true, out RegistrySecurity security))
                    {
                        Logger.TraceSource.Error("Failed creating security attributes for user");
                        record = null;
                        return false;
                    }

                    record = new RegistryRecord(
                        this.accessControl,
                        this.advApi32Wrapper,
                        parentPath,
                        name,
                        false, // readOnly
                        create, // create
                        security,
                        false); // volatileOption
                }
                else
                {
                    record = new RegistryRecord(
                        this.accessControl,
                        this.advApi32Wrapper,
                        parentPath,
                        name,
                        true, // readOnly
                        false, // create
                        null, // registrySecurity
                        false); // volatileOption
                }

                // Only returns true if 'create' (OpenOrCreate), the store already exists, or it's newly created
                if (record.Exists())
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
            }

            record = null;
            return false;
        }

        /// <summary>
        /// Works through the two base keys in order. It resets Software\LanvaRenMDM with the true
        /// flag, opens or creates that key and sets the descriptor on it, opens or creates
        /// AppDeploymentAgent beneath it, then resets that key with the false flag. A failed first
        /// reset is only logged; failing to open either key, or a failed final reset, returns
        /// false.
        /// </summary>
        private bool ResetRegistryPermissions()
        {
            try
            {
                Logger.TraceSource.Information("Called.");
                if (!this.accessControl.GetRegistrySecurity(true, out RegistrySecurity security))
                {
                    return false;
                }

                // Sanitize SYSTEM reg keys (including first run Everyone:ReadKey)
                if (!this.accessControl.ResetRegistrySecurity("Software\\LanvaRenMDM\\", true))
                {
                    Logger.TraceSource.Warning("ResetRegistrySecurity failed: Software\\LanvaRenMDM\\");
                }

                // Open or create store for access regardless of UAC mode
                using (RegistryRecord store = new RegistryRecord(this.accessControl, this.advApi32Wrapper, @"Software", "LanvaRenMDM", false, true, security, false))
                {
                    if (!store.Exists())
                    {
                        Logger.TraceSource.Error("Failed open/create Software\\LanvaRenMDM\\ key");
                        return false;
                    }

                    // Sets the descriptor on the open handle whether the key was just created or
                    // already existed.
                    store.Key.SetAccessControl(security);
                }

                // Open or create store for access regardless of UAC mode
                using (IStateRecord store = new RegistryRecord(this.accessControl, this.advApi32Wrapper,@"Software\LanvaRenMDM\", "AppDeploymentAgent", false, true, security, false))
                {
                    if (!store.Exists())
                    {
                        Logger.TraceSource.Error("Failed open/create Software\\LanvaRenMDM\\AppDeploymentAgent\\ key");
                        return false;
                    }
                }

                if (!this.accessControl.ResetRegistrySecurity("Software\\LanvaRenMDM\\AppDeploymentAgent\\", false))
                {
                    Logger.TraceSource.Warning("ResetRegistrySecurity failed: Software\\LanvaRenMDM\\AppDeploymentAgent\\");
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
                return false;
            }
        }

        /// <summary>
        /// Builds the ACL for sid and opens or creates the store key under AppDeploymentAgent with
        /// it. It sets that descriptor on the key, then resets security on each direct child with
        /// the false flag. A null sid is tolerated by the log line and passed on. Failed child
        /// resets are only logged; a failed descriptor, missing key or exception returns false.
        /// </summary>
        private bool UpdateStorePermissions(string store, SecurityIdentifier sid)
        {
            Logger.TraceSource.Information($"Called for {store}, user: {sid?.Value}");

            try
            {
                // Reference registry security (AppManifests, Queue, or SID)
                if (!this.accessControl.GetRegistrySecurity(sid, false, out RegistrySecurity security))
                {
                    return false;
                }

                // Open (or create) pseudo-store for Machine-based access only
                using (RegistryRecord rstore = new RegistryRecord(this.accessControl, this.advApi32Wrapper, @"Software\LanvaRenMDM\AppDeploymentAgent\", store, false, true, security, false))
                {
                    if (!rstore.Exists())
                    {
                        Logger.TraceSource.Error("Failed open/create Software\\LanvaRenMDM\\AppDeploymentAgent\\" + store + " key");
                        return false;
                    }

                    rstore.Key.SetAccessControl(security);

                    // The cast selects the record's IEnumerable<IStateRecord> view, so each
                    // yielded child is disposed by the using block below.
                    foreach (IStateRecord record in (IEnumerable<IStateRecord>)rstore)
                    {
                        using (record)
                        {
                            // Set non-inherit, must use static security to apply full control to key handle
                            if (record is RegistryRecord r)
                            {
                                if (!this.accessControl.ResetRegistrySecurity(r.Path, false))
                                {
                                    Logger.TraceSource.Warning("ResetRegistrySecurity failed: " + r.Path);
                                }
                            }
                        }
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
                return false;
            }
        }
    }
}
