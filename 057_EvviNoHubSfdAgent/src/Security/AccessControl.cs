#region Imports

using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;

using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Interop.Windows;

#endregion

namespace EvviNo.Hub.SfdAgent.Security
{
    /// <summary>
    /// Provides support for common access control needs.
    /// </summary>
    public class AccessControl: IAccessControl
    {
        private const uint TreeSecInfoReset = 2;

        private readonly IAdvApi32 advApi32Wrapper;
        private readonly ITreeSecurityInfoUtil treeSecurityInfoUtil;

        #region Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="AccessControl"/> class.
        /// </summary>
        /// <param name="advApi32Wrapper"></param>
        public AccessControl(IAdvApi32 advApi32Wrapper) : this(advApi32Wrapper, new TreeSecurityInfoUtil()) { }
        /// <summary>Initializes a new instance of the <see cref="AccessControl"/> class.</summary>
        /// <param name="advApi32Wrapper"></param>
        /// <param name="treeSecurityInfoUtil"></param>
        public AccessControl(IAdvApi32 advApi32Wrapper, ITreeSecurityInfoUtil treeSecurityInfoUtil)
        {
            this.advApi32Wrapper = advApi32Wrapper;
            this.treeSecurityInfoUtil = treeSecurityInfoUtil;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Applies a directory security model to the directory represented by the
        /// <see cref="DirectoryInfo"/> object.
        /// </summary>
        /// <remarks>
        /// Give the User "ReadAndExecute" and "CreatorOwner" "FullControl"
        /// AND "Administrators"/"System" - "FullControl"
        /// &#10;* If protection is set, prevents inheritance of Access Rules from the parent
        ///   (strongly recommended for common paths).
        /// &#10;* Warning: if the directory is using a non-canonical DACL (e.g. one manually
        ///   written by an older installer), <see cref="DirectoryInfo.SetAccessControl"/>
        ///   throws <see cref="InvalidOperationException"/> from
        ///   <c>RawAcl.ThrowIfNotCanonical</c>. This method recovers by rebuilding the DACL
        ///   through the native <c>SetNamedSecurityInfo</c> path.
        /// 
        /// </remarks>
        /// <param name="info">The directory info object.</param>
        /// <param name="user">The user SID to allow read access to, null to not allow access to
        /// anyone but the administrator.</param>
        /// <param name="protection">if true, do not allow ACLS to be inherited on this directory.</param>
        /// <param name="basic">Provide FullControl to Administrator and System only.</param>
        /// <returns>
        /// True if the operation succeeds.
        /// </returns>
        public bool SetDirectorySecurity(DirectoryInfo info, SecurityIdentifier user = null, bool protection = true, bool basic = false)
        {
            if (info == null) { return false; }

            try
            {
                /* Normal path: read the existing DACL through the framework. This fails with
                   InvalidOperationException if the existing DACL is not canonical. */
                DirectorySecurity newSecurity = basic
                    ? GetBasicDirSecurity(info.GetAccessControl(), protection)
                    : GetDirectorySecurity(info.GetAccessControl(), user, protection);
                info.SetAccessControl(newSecurity);

                return true;
            }
            catch (InvalidOperationException ex) when (IsNonCanonicalAclException(ex))
            {
                Logger.TraceSource.Warning($"Non-canonical DACL detected on '{info.FullName}'. Rewriting DACL via native API. {ex.Message}");
                return ForceSetDirectorySecurity(info, user, protection, basic);
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
                return false;
            }
        }

        /// <summary>
        /// Resets the directory security model to the default to be applied by the parent.
        /// </summary>
        /// <remarks>
        /// Give the User "ReadAndExecute" and "CreatorOwner" "FullControl"
        /// AND "Administrators"/"System" - "FullControl"
        /// &#10;* If protection is set, prevents inheritance of Access Rules from the parent
        ///   (strongly recommended for common paths).
        /// 
        /// </remarks>
        /// <param name="info">The directory info object.</param>
        /// <param name="user">The user SID to allow read access to, null to not allow access to
        /// anyone but the administrator.</param>
        /// <param name="protection">if true, do not allow ACLS to be inherited on this directory.</param>
        /// <returns>
        /// True if the operation succeeds.
        /// </returns>
        public bool ResetDirectorySecurity(DirectoryInfo info, SecurityIdentifier user = null, bool protection = true)
        {
            try
            {
                DirectorySecurity security = GetDirectorySecurity(null, user, protection);
                SECURITY_INFORMATION securityInfo = (SECURITY_INFORMATION)((uint)SecurityInfos.DiscretionaryAcl | (uint)(protection ? SECURITY_INFORMATION.PROTECTED_DACL_SECURITY_INFORMATION : SECURITY_INFORMATION.UNPROTECTED_DACL_SECURITY_INFORMATION));
                uint result = treeSecurityInfoUtil.TreeSetNamedSecurityInfoFromSecurity(info.FullName, SE_OBJECT_TYPE.SE_FILE_OBJECT, securityInfo, security, TreeSecInfoReset, PROG_INVOKE_SETTING.ProgressInvokeNever);

                if (result != 0)
                {
                    Logger.TraceSource.Warning($"SetNamedSecurityInfo failed, error {result:X}");
                    return false;
                }
                
                info.SetAccessControl(security);
                
                return true;
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
                return false;
            }
        }

        /// <summary>
        /// Applies an event object security model to the specified event.
        /// </summary>
        /// <param name="waitHandle">The event wait handle.</param>
        /// <returns>
        /// True if the operation succeeds.
        /// </returns>
        public bool SetEventSecurity(EventWaitHandle waitHandle)
        {
            try
            {
                EventWaitHandleSecurity eventWaitHandleSecurity = new EventWaitHandleSecurity();
                eventWaitHandleSecurity.AddAccessRule(new EventWaitHandleAccessRule(Sids.Administrators, EventWaitHandleRights.FullControl, AccessControlType.Allow));
                eventWaitHandleSecurity.AddAccessRule(new EventWaitHandleAccessRule(Sids.System, EventWaitHandleRights.FullControl, AccessControlType.Allow));
                waitHandle.SetAccessControl(eventWaitHandleSecurity);

                return true;
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
                return false;
            }
        }

        /// <summary>
        /// Resets the registry security model to the default to be applied by the parent.
        /// </summary>
        /// <param name="path">The path to the key</param>
        /// <param name="protection">if true, do not allow ACLS to be inherited on this key.</param>
        /// <returns>
        /// True if the operation succeeds.
        /// </returns>
        public bool ResetRegistrySecurity(string path, bool protection)
        {
            try
            {
                Logger.TraceSource.Information("Called.");
                RegistrySecurity security;
                if (!GetRegistrySecurity(protection, out security))
                {
                    return false;
                }
                var rawDescriptor = new RawSecurityDescriptor(security.GetSecurityDescriptorBinaryForm(), 0);
                var daclBytes = new byte[rawDescriptor.DiscretionaryAcl.BinaryLength];
                rawDescriptor.DiscretionaryAcl.GetBinaryForm(daclBytes, 0);
                var securityDacl = GCHandle.Alloc(daclBytes, GCHandleType.Pinned);
                try
                {
                    var result = advApi32Wrapper.TreeSetNamedSecurityInfo(@"MACHINE\" + path,
                        SE_OBJECT_TYPE.SE_REGISTRY_KEY,
                        SECURITY_INFORMATION.DACL_SECURITY_INFORMATION | (protection ? SECURITY_INFORMATION.PROTECTED_DACL_SECURITY_INFORMATION : SECURITY_INFORMATION.UNPROTECTED_DACL_SECURITY_INFORMATION),
                        IntPtr.Zero, IntPtr.Zero,
                        securityDacl.AddrOfPinnedObject(),
                        IntPtr.Zero,
                        TreeSecInfoReset,
                        IntPtr.Zero,
                        PROG_INVOKE_SETTING.ProgressInvokeNever,
                        IntPtr.Zero);

                    if (result != 0)
                    {
                        Logger.TraceSource.Warning($"SetNamedSecurityInfo failed, error 0x{result:X}");
                        return false;
                    }
                    
                }
                finally
                {
                    securityDacl.Free();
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
        /// Gets the registry security model base.
        /// </summary>
        /// <remarks>
        /// 
        /// Full Control: Administrators, System, Creator Owner
        /// &#10;* If protection is set, prevents inheritance of Access Rules from the parent
        ///   (strongly recommended for common paths).
        /// 
        /// </remarks>
        /// <param name="protection">if true, do not allow ACLS to be inherited on this key.</param>
        /// <param name="security">The <see cref="RegistrySecurity"/> object to fill in.</param>
        /// <returns>
        /// True if the operation succeeds.
        /// </returns>
        public bool GetRegistrySecurity(bool protection, out RegistrySecurity security)
        {
            return GetRegistrySecurity(null, protection, out security);
        }

        /// <summary>
        /// Gets the registry security model.
        /// </summary>
        /// <remarks>
        /// 
        /// Full Control: Administrators, System, Creator Owner
        /// Optional ExecuteKey: User
        /// &#10;* If protection is set, prevents inheritance of Access Rules from the parent
        ///   (strongly recommended for common paths).
        /// 
        /// </remarks>
        /// <param name="readOnlyUser">Optional read access user.</param>
        /// <param name="protection">if true, do not allow ACLS to be inherited on this key.</param>
        /// <param name="security">The <see cref="RegistrySecurity"/> object to fill in.</param>
        /// <returns>
        /// True if the operation succeeds.
        /// </returns>
        public bool GetRegistrySecurity(SecurityIdentifier readOnlyUser, bool protection, out RegistrySecurity security)
        {
            try
            {
                security = new RegistrySecurity();
                
                if (protection) { security.SetAccessRuleProtection(true, false); }
                
                security.AddAccessRule(new RegistryAccessRule(
                    Sids.Administrators,
                    RegistryRights.FullControl,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.None,
                    AccessControlType.Allow));
                
                security.AddAccessRule(new RegistryAccessRule(
                    Sids.System,
                    RegistryRights.FullControl,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.None,
                    AccessControlType.Allow));

                security.AddAccessRule(new RegistryAccessRule(
                    Sids.CreatorOwner,
                    RegistryRights.FullControl,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.None,
                    AccessControlType.Allow));

                if (readOnlyUser != null)
                {
                    security.AddAccessRule(new RegistryAccessRule(
                        readOnlyUser,
                        RegistryRights.ExecuteKey,
                        InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                        PropagationFlags.None,
                        AccessControlType.Allow));
                }

                return true;
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
                security = null;
                return false;
            }
        }

        /// <summary>
        /// Determines whether an exception from <see cref="DirectoryInfo.SetAccessControl"/>
        /// indicates a non-canonical DACL (the condition enforced by
        /// <c>RawAcl.ThrowIfNotCanonical</c>, which surfaces as a bare
        /// <see cref="InvalidOperationException"/> with message "ACL is not canonical.").
        /// </summary>
        private static bool IsNonCanonicalAclException(InvalidOperationException ex)
        {
            return string.Equals(ex.TargetSite?.Name, "ThrowIfNotCanonical", StringComparison.Ordinal)
                   || ex.Message?.IndexOf("canonical", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// Builds the basic (administrator / system only) directory security model, optionally
        /// seeded with the existing security of the directory.
        /// </summary>
        private static DirectorySecurity GetBasicDirSecurity(DirectorySecurity security = null, bool protection = true)
        {
            if (security == null)
            {
                security = new DirectorySecurity();
            }

            if (protection)
            {
                security.SetAccessRuleProtection(true, false);
            }

            foreach (FileSystemAccessRule rule in security.GetAccessRules(true, true, typeof(NTAccount)))
            {
                security.RemoveAccessRule(rule);
            }

            security.AddAccessRule(new FileSystemAccessRule(
                Sids.Administrators,
                FileSystemRights.FullControl,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.None,
                AccessControlType.Allow));

            security.AddAccessRule(new FileSystemAccessRule(
                Sids.System,
                FileSystemRights.FullControl,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.None,
                AccessControlType.Allow));

            return security;
        }

        /// <summary>
        /// Builds the full directory security model (creator owner + optional read/exec user),
        /// seeded with an existing security block if provided.
        /// </summary>
        private static DirectorySecurity GetDirectorySecurity(DirectorySecurity securityIn = null, SecurityIdentifier user = null, bool protection = true)
        {
            DirectorySecurity security = GetBasicDirSecurity(securityIn, protection);

            security.AddAccessRule(new FileSystemAccessRule(
                Sids.CreatorOwner,
                FileSystemRights.FullControl,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.None,
                AccessControlType.Allow));

            if (user != null)
            {
                FileSystemRights rights = FileSystemRights.ReadAndExecute;
                
                security.AddAccessRule(new FileSystemAccessRule(
                    user,
                    rights,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.None,
                    AccessControlType.Allow));
            }

            return security;
        }

        /// <summary>
        /// Native fallback used when <see cref="SetDirectorySecurity"/> detects a non-canonical
        /// DACL. Builds the same security model and applies it via TreeSecurityInfoUtil
        /// (native SetNamedSecurityInfo), which has no canonical-form requirement.
        /// </summary>
        private bool ForceSetDirectorySecurity(DirectoryInfo info, SecurityIdentifier user, bool protection, bool basic)
        {
            try
            {
                DirectorySecurity security = basic
                    ? GetBasicDirSecurity(null, protection)
                    : GetDirectorySecurity(null, user, protection);
                SECURITY_INFORMATION securityInfo = (SECURITY_INFORMATION)((uint)SecurityInfos.DiscretionaryAcl | (uint)(protection ? SECURITY_INFORMATION.PROTECTED_DACL_SECURITY_INFORMATION : SECURITY_INFORMATION.UNPROTECTED_DACL_SECURITY_INFORMATION));
                uint result = treeSecurityInfoUtil.TreeSetNamedSecurityInfoFromSecurity(info.FullName, SE_OBJECT_TYPE.SE_FILE_OBJECT, securityInfo, security, TreeSecInfoReset, PROG_INVOKE_SETTING.ProgressInvokeNever);

                if (result != 0)
                {
                    Logger.TraceSource.Warning($"TreeSetNamedSecurityInfo failed, error 0x{result:X}");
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

        #endregion
    }
}
