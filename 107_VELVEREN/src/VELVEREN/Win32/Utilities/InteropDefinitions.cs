using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace VELVEREN.Win32.Utilities
{
    /// <summary>
    /// Class to handle interop calls
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class InteropDefinitions
    {
        private const CharSet DefaultCharSet = CharSet.Unicode;

        /// <summary>
        /// The GetNamedSecurityInfo function retrieves a copy of the security descriptor 
        /// for an object specified by name.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        internal static extern System.UInt32 GetNamedSecurityInfo(
            [MarshalAs(UnmanagedType.LPWStr)] string pObjectName,
            SE_OBJECT_TYPE objectType,
            SECURITY_INFORMATION securityInfo,
            out IntPtr pSidOwner,
            out IntPtr pSidGroup,
            out IntPtr pDacl,
            out IntPtr pSacl,
            out IntPtr pSecurityDescriptor);

        /// <summary>
        /// The NetShareAdd function shares a server resource.
        /// </summary>
        [DllImport("Netapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern NetError NetShareAdd(
             [MarshalAs(UnmanagedType.LPWStr)] string strServer,
             int dwLevel,
             ref SHARE_INFO_502 buf,
             out uint parm_err);

        /// <summary>
        /// The NetShareDel function deletes a share name from a server's list of shared resources,
        /// disconnecting all connections to the shared resource.
        /// </summary>
        [DllImport("netapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern NetError NetShareDel(
            [MarshalAs(UnmanagedType.LPWStr)] string strServer,
            [MarshalAs(UnmanagedType.LPWStr)] string strNetName,
            int reserved);

        /// <summary>
        /// The SetNamedSecurityInfo function sets specified security information in the 
        /// security descriptor of a specified object.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        internal static extern System.UInt32 SetNamedSecurityInfo(
            [MarshalAs(UnmanagedType.LPWStr)] string pObjectName,
             SE_OBJECT_TYPE objectType,
             SECURITY_INFORMATION securityInfo,
             IntPtr psidOwner,
             IntPtr psidGroup,
             IntPtr pDacl,
             IntPtr pSacl);

        /// <summary>
        /// The SetEntriesInAcl function creates a new access control list (ACL) by 
        /// merging new access control or audit control information into an existing ACL structure.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern int SetEntriesInAcl(
            int cCountOfExplicitEntries,
            ref EXPLICIT_ACCESS pListOfExplicitEntries,
            IntPtr oldAcl,
            out IntPtr newAcl);

        /// <summary>
        /// The Wow64EnableWow64FsRedirection function enables or disables file system redirection
        /// for the calling thread.
        /// </summary>
        [DllImport("Kernel32.Dll", EntryPoint = "Wow64EnableWow64FsRedirection")]
        public static extern bool EnableWow64FSRedirection(bool enable);

        /// <summary>
        /// Specifies how entries are propagated to child containers
        /// </summary>
        internal enum ACCESS_INHERITANCE : uint
        {
            /// <summary>
            ///  The ACE is not inherited by child objects
            /// </summary>
            NO_INHERITANCE = 0x0,

            /// <summary>
            ///  Noncontainer child objects inherit the ACE as an effective ACE
            /// </summary>
            OBJECT_INHERIT_ACE = 0x1,

            /// <summary>
            ///  Child objects that are containers, such as directories, inherit the ACE as an
            ///  effective ACE
            /// </summary>
            CONTAINER_INHERIT_ACE = 0x2,

            /// <summary>
            ///  If flag set with CONTAINER_INHERIT_ACE or OBJECT_INHERIT_ACE, inheritance is 
            ///  propagated only to direct child objects
            /// </summary>
            NO_PROPAGATE_INHERIT_ACE = 0x4,

            /// <summary>
            ///  Indicates an inherit-only ACE which does not control access to the object it's
            ///  attached to. Only CONTAINER_INHERIT_ACE or OBJECT_INHERIT_ACE are set you don't 
            ///  want to have an effect on the parent
            /// </summary>
            INHERIT_ONLY_ACE = 0x8,

            /// <summary>
            ///  The system sets this bit when it propagates an inherited ACE to a child object
            /// </summary>
            INHERITED_ACE = 0x10,

            /// <summary>
            ///  Combination of flags
            /// </summary>
            SUB_OBJECTS_ONLY_INHERIT = OBJECT_INHERIT_ACE | INHERIT_ONLY_ACE,

            /// <summary>
            ///  Combination of flags
            /// </summary>
            SUB_CONTAINERS_ONLY_INHERIT = CONTAINER_INHERIT_ACE | INHERIT_ONLY_ACE,

            /// <summary>
            ///  Is a combination of CONTAINER_INHERIT_ACE and OBJECT_INHERIT_ACE
            /// </summary>
            SUB_CONTAINERS_AND_OBJECTS_INHERIT = CONTAINER_INHERIT_ACE | OBJECT_INHERIT_ACE,
        }

        /// <summary>
        /// Defines the access rights that are recognized for specific types of objects.
        /// </summary>
        internal enum ACCESS_MASK : uint
        {
            GENERIC_ALL = 268435456,
            GENERIC_READ = 2147483648,
            GENERIC_WRITE = 1073741824,
            GENERIC_EXECUTE = 536870912,
            STANDARD_RIGHTS_READ = 131072,
            STANDARD_RIGHTS_WRITE = 131072,
            SHARE_ACCESS_READ = 1179817,
            SHARE_ACCESS_WRITE = 1245631,
            SHARE_ACCESS_FULL = 2032127,
        }

        internal enum ACCESS_MODE : uint
        {
            NOT_USED_ACCESS = 0,
            GRANT_ACCESS,
            SET_ACCESS,
            DENY_ACCESS,
            REVOKE_ACCESS,
            SET_AUDIT_SUCCESS,
            SET_AUDIT_FAILURE
        }

        /// <summary>
        /// Describes the access control granted 
        /// through an access control entry (ACE)
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = DefaultCharSet)]
        internal struct EXPLICIT_ACCESS
        {
            /// <summary>
            /// Specifies the access rights for this ACE
            /// </summary>
            public uint AccessPermissions;

            /// <summary>
            /// Specifies how the ACE contributes to an object's 
            /// effective permissions
            /// </summary>
            public uint AccessMode;

            /// <summary>
            /// Specifies how the ACE is propagated to child objects. 
            /// This member can be a combination of any of the inheritance flags
            /// </summary>
            public uint Inheritance;

            /// <summary>
            /// The trustee information
            /// </summary>
            public TRUSTEE trustee;
        }

        internal enum MULTIPLE_TRUSTEE_OPERATION
        {
            NO_MULTIPLE_TRUSTEE,
            TRUSTEE_IS_IMPERSONATE,
        }

        /// <summary>
        /// Defines NetAPI32 errors
        /// </summary>
        internal enum NetError : uint
        {
            /// <summary>
            /// Command completed successfully
            /// </summary>
            NERR_Success = 0,

            /// <summary>
            /// Device driver does not have required directory
            /// </summary>
            NERR_UnknownDevDir = (2100 + 16),

            /// <summary>
            /// Directory is already shared
            /// </summary>
            NERR_RedirectedPath = (2100 + 17),

            /// <summary>
            /// Server already shares the directory
            /// </summary>
            NERR_DuplicateShare = (2100 + 18),

            /// <summary>
            /// Share name was not found
            /// </summary>
            NERR_NetNameNotFound = (2100 + 210),

            /// <summary>
            /// The DFS volume is not found
            /// </summary>
            NERR_DfsNoSuchVolume = (2600 + 62)
        }

        /// <summary>
        /// Specifies the object security attributes
        /// </summary>
        [Flags]
        internal enum SECURITY_INFORMATION : uint
        {
            OWNER_SECURITY_INFORMATION = 0x00000001,
            GROUP_SECURITY_INFORMATION = 0x00000002,
            DACL_SECURITY_INFORMATION = 0x00000004,
            SACL_SECURITY_INFORMATION = 0x00000008,
            UNPROTECTED_SACL_SECURITY_INFORMATION = 0x10000000,
            UNPROTECTED_DACL_SECURITY_INFORMATION = 0x20000000,
            PROTECTED_SACL_SECURITY_INFORMATION = 0x40000000,
            PROTECTED_DACL_SECURITY_INFORMATION = 0x80000000
        }

        /// <summary>
        /// Defines the supported object types
        /// </summary>
        internal enum SE_OBJECT_TYPE
        {
            SE_UNKNOWN_OBJECT_TYPE,
            SE_FILE_OBJECT,
            SE_SERVICE,
            SE_PRINTER,
            SE_REGISTRY_KEY,
            SE_LMSHARE,
            SE_KERNEL_OBJECT,
            SE_WINDOW_OBJECT,
            SE_DS_OBJECT,
            SE_DS_OBJECT_ALL,
            SE_PROVIDER_DEFINED_OBJECT,
            SE_WMIGUID_OBJECT,
            SE_REGISTRY_WOW64_32KEY
        }

        /// <summary>
        /// Defines the share information
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = DefaultCharSet)]
        internal struct SHARE_INFO_502
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public string shi502_netname;

            public SHARE_TYPE shi502_type;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string shi502_remark;

            public int shi502_permissions;
            public int shi502_max_uses;
            public int shi502_current_uses;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string shi502_path;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string shi502_passwd;

            public int shi502_reserved;
            public IntPtr shi502_security_descriptor;
        }

        /// <summary>
        /// Described the type of share
        /// </summary>
        internal enum SHARE_TYPE : uint
        {
            STYPE_DISKTREE = 0,
            STYPE_PRINTQ = 1,
            STYPE_DEVICE = 2,
            STYPE_IPC = 3,
            STYPE_TEMPORARY = 0x40000000,
            STYPE_SPECIAL = 0x80000000
        }

        /// <summary>
        /// Represents a trustee (a user or group)
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = DefaultCharSet)]
        internal struct TRUSTEE
        {
            public IntPtr MultipleTrustee;
            public MULTIPLE_TRUSTEE_OPERATION MultipleTrusteeOperation;
            public TRUSTEE_FORM TrusteeForm;
            public TRUSTEE_TYPE TrusteeType;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string Name;
        }

        /// <summary>
        /// The TRUSTEE_FORM enumeration specifies the type of data that is contained
        /// in the TRUSTEE structure
        /// </summary>
        internal enum TRUSTEE_FORM
        {
            TRUSTEE_IS_SID,
            TRUSTEE_IS_NAME,
            TRUSTEE_BAD_FORM,
            TRUSTEE_IS_OBJECTS_AND_SID,
            TRUSTEE_IS_OBJECTS_AND_NAME
        }

        /// <summary>
        /// The TRUSTEE_TYPE enumeration specifies the type of the trustee
        /// </summary>
        internal enum TRUSTEE_TYPE
        {
            TRUSTEE_IS_UNKNOWN,
            TRUSTEE_IS_USER,
            TRUSTEE_IS_GROUP,
            TRUSTEE_IS_DOMAIN,
            TRUSTEE_IS_ALIAS,
            TRUSTEE_IS_WELL_KNOWN_GROUP,
            TRUSTEE_IS_DELETED,
            TRUSTEE_IS_INVALID,
            TRUSTEE_IS_COMPUTER
        }
    }
}
