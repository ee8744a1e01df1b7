/*
 * Win32 service control and security declarations the health monitor uses to install, start, stop
 * and describe its service (winsvc.h) and to grant users read access to it (aclapi.h).
 */
using System;
using System.Runtime.InteropServices;

namespace EvviNo.Hub.Win32Agent.HealthMonitoring.Common.InteropDefinitions
{
    public static class InteropDefinitions
    {
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern uint GetNamedSecurityInfo(
            string pObjectName,
            SE_OBJECT_TYPE objectType,
            SECURITY_INFORMATION securityInfo,
            out IntPtr pSidOwner,
            out IntPtr pSidGroup,
            out IntPtr pDacl,
            out IntPtr pSacl,
            out IntPtr pSecurityDescriptor);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern uint SetNamedSecurityInfo(
            string pObjectName,
            SE_OBJECT_TYPE objectType,
            SECURITY_INFORMATION securityInfo,
            IntPtr psidOwner,
            IntPtr psidGroup,
            IntPtr pDacl,
            IntPtr pSacl);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern uint SetEntriesInAcl(int cCountOfExplicitEntries, ref EXPLICIT_ACCESS pListOfExplicitEntries, IntPtr oldAcl, ref IntPtr newAcl);

        public enum SE_OBJECT_TYPE
        {
            SE_SERVICE = 2
        }

        [Flags]
        public enum SECURITY_INFORMATION : uint
        {
            DACL_SECURITY_INFORMATION = 0x00000004
        }

        public enum ACCESS_MODE : uint
        {
            GRANT_ACCESS = 1,
            SET_ACCESS = 2
        }

        [Flags]
        public enum GenericRights : uint
        {
            GenericRead = 0x80000000
        }

        [Flags]
        public enum INHERIT_FLAGS : uint
        {
            OBJECT_INHERIT_ACE = 0x1,
            CONTAINER_INHERIT_ACE = 0x2
        }

        public enum TRUSTEE_FORM
        {
            TRUSTEE_IS_NAME = 1
        }

        public enum TRUSTEE_TYPE
        {
            TRUSTEE_IS_WELL_KNOWN_GROUP = 5
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct EXPLICIT_ACCESS
        {
            public uint AccessPermissions;
            public uint AccessMode;
            public uint Inheritance;
            public TRUSTEE Trustee;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct TRUSTEE
        {
            public IntPtr MultipleTrustee;
            public int MultipleTrusteeOperation;
            public TRUSTEE_FORM TrusteeForm;
            public TRUSTEE_TYPE TrusteeType;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string Name;
        }
    }

    [Flags]
    public enum ServiceManagerRights
    {
        Connect = 0x0001,
        CreateService = 0x0002
    }

    [Flags]
    public enum ServiceRights
    {
        QueryStatus = 0x0004,
        Start = 0x0010,
        Stop = 0x0020,
        ChangeConfig = 0x0002,
        StandardRightsRequired = 0xF0000
    }

    public enum ServiceBootFlag
    {
        AutoStart = 0x00000002
    }

    public enum ServiceError
    {
        Normal = 0x00000001
    }

    public enum ServiceControl
    {
        Stop = 0x00000001
    }

    public enum ServiceConfig
    {
        ServiceConfigDescription = 0x00000001
    }
}
