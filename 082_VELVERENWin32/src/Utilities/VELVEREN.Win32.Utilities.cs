namespace VELVEREN.Win32.Utilities
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Security;

    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute]
    public static class InteropDefinitions
    {
        private const CharSet DefaultCharSet = CharSet.Unicode;

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern uint GetNamedSecurityInfo(
            [MarshalAs(UnmanagedType.LPWStr)]
            string pObjectName,
            SE_OBJECT_TYPE objectType,
            SECURITY_INFORMATION securityInfo,
            out IntPtr pSidOwner,
            out IntPtr pSidGroup,
            out IntPtr pDacl,
            out IntPtr pSacl,
            out IntPtr pSecurityDescriptor);

        [DllImport("Netapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern NetError NetShareAdd(
            [MarshalAs(UnmanagedType.LPWStr)]
            string strServer,
            int dwLevel,
            ref SHARE_INFO_502 buf,
            out uint parm_err);

        [DllImport("netapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern NetError NetShareDel(
            [MarshalAs(UnmanagedType.LPWStr)]
            string strServer,
            [MarshalAs(UnmanagedType.LPWStr)]
            string strNetName,
            int reserved);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern uint SetNamedSecurityInfo(
            [MarshalAs(UnmanagedType.LPWStr)]
            string pObjectName,
            SE_OBJECT_TYPE objectType,
            SECURITY_INFORMATION securityInfo,
            IntPtr psidOwner,
            IntPtr psidGroup,
            IntPtr pDacl,
            IntPtr pSacl);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern int SetEntriesInAcl(int cCountOfExplicitEntries, ref EXPLICIT_ACCESS pListOfExplicitEntries, IntPtr oldAcl, out IntPtr newAcl);

        [DllImport("Kernel32.Dll", EntryPoint = "Wow64EnableWow64FsRedirection")]
        public static extern bool EnableWow64FSRedirection(bool enable);

        internal enum ACCESS_INHERITANCE : uint
        {
            NO_INHERITANCE = 0x0,
            OBJECT_INHERIT_ACE = 0x1,
            CONTAINER_INHERIT_ACE = 0x2,
            NO_PROPAGATE_INHERIT_ACE = 0x4,
            INHERIT_ONLY_ACE = 0x8,
            INHERITED_ACE = 0x10,
            SUB_OBJECTS_ONLY_INHERIT = OBJECT_INHERIT_ACE | INHERIT_ONLY_ACE,
            SUB_CONTAINERS_ONLY_INHERIT = CONTAINER_INHERIT_ACE | INHERIT_ONLY_ACE,
            SUB_CONTAINERS_AND_OBJECTS_INHERIT = CONTAINER_INHERIT_ACE | OBJECT_INHERIT_ACE,
        }

        internal enum ACCESS_MASK : uint
        {
            GENERIC_ALL = 0x10000000,
            GENERIC_READ = 0x80000000,
            GENERIC_WRITE = 0x40000000,
            GENERIC_EXECUTE = 0x20000000,
            STANDARD_RIGHTS_READ = 0x00020000,
            STANDARD_RIGHTS_WRITE = 0x00020000,
            SHARE_ACCESS_READ = 0x1200A9,
            SHARE_ACCESS_WRITE = 0x1301BF,
            SHARE_ACCESS_FULL = 0X1F01FF,
        }

        internal enum ACCESS_MODE : uint
        {
            NOT_USED_ACCESS = 0,
            GRANT_ACCESS,
            SET_ACCESS,
            REVOKE_ACCESS,
            SET_AUDIT_SUCCESS,
            SET_AUDIT_FAILURE
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct EXPLICIT_ACCESS
        {
            public uint AccessPermissions;
            public uint AccessMode;
            public uint Inheritance;
            public TRUSTEE trustee;
        }

        internal enum MULTIPLE_TRUSTEE_OPERATION
        {
            NO_MULTIPLE_TRUSTEE,
            TRUSTEE_IS_IMPERSONATE,
        }

        internal enum NetError : uint
        {
            NERR_Success = 0,
            NERR_UnknownDevDir = 2116,
            NERR_RedirectedPath = 2117,
            NERR_DuplicateShare = 2118,
            NERR_NetNameNotFound = 2310,
            NERR_DfsNoSuchVolume = 2662,
        }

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
            PROTECTED_DACL_SECURITY_INFORMATION = 0x80000000,
        }

        internal enum SE_OBJECT_TYPE
        {
            SE_UNKNOWN_OBJECT_TYPE = 0,
            SE_FILE_OBJECT = 1,
            SE_SERVICE = 2,
            SE_PRINTER = 3,
            SE_REGISTRY_KEY = 4,
            SE_LMSHARE = 5,
            SE_KERNEL_OBJECT = 6,
            SE_WINDOW_OBJECT = 7,
            SE_DS_OBJECT = 8,
            SE_DS_OBJECT_ALL = 9,
            SE_PROVIDER_DEFINED_OBJECT = 10,
            SE_WMIGUID_OBJECT = 11,
            SE_REGISTRY_WOW64_32KEY = 12,
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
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

        internal enum SHARE_TYPE : uint
        {
            STYPE_DISKTREE = 0,
            STYPE_PRINTQ = 1,
            STYPE_DEVICE = 2,
            STYPE_IPC = 3,
            STYPE_TEMPORARY = 0x40000000,
            STYPE_SPECIAL = 0x80000000,
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct TRUSTEE
        {
            public IntPtr MultipleTrustee;
            public MULTIPLE_TRUSTEE_OPERATION MultipleTrusteeOperation;
            public TRUSTEE_FORM TrusteeForm;
            public TRUSTEE_TYPE TrusteeType;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string Name;
        }

        internal enum TRUSTEE_FORM
        {
            TRUSTEE_IS_SID,
            TRUSTEE_IS_NAME,
            TRUSTEE_BAD_FORM,
            TRUSTEE_IS_OBJECTS_AND_SID,
            TRUSTEE_IS_OBJECTS_AND_NAME,
        }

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
            TRUSTEE_IS_COMPUTER,
        }
    }

    public struct LUID
    {
        public int LowPart;
        public int HighPart;
    }

    public struct LUID_AND_ATTRIBUTES
    {
        public LUID Luid;
        public uint Attributes;
    }

    [Serializable]
    public struct NOTIFICATION_USER_INPUT_DATA
    {
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Key;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string Value;
    }

    public delegate void OnActivated(ToastEventArgs e);

    public struct RM_UNIQUE_PROCESS
    {
        public int dwProcessId;
        public System.Runtime.InteropServices.ComTypes.FILETIME ProcessStartTime;
    }

    public enum SECURITY_IMPERSONATION_LEVEL
    {
        SecurityAnonymous = 0,
        SecurityIdentification = 1,
        SecurityImpersonation = 2,
        SecurityDelegation = 3
    }

    public enum ServiceBootFlag
    {
        Start = 0x00000000,
        SystemStart = 0x00000001,
        AutoStart = 0x00000002,
        DemandStart = 0x00000003,
        Disabled = 0x00000004
    }

    public enum ServiceConfig
    {
        Description = 0x00000001
    }

    public enum ServiceError
    {
        Ignore = 0x00000000,
        Normal = 0x00000001,
        Severe = 0x00000002,
        Critical = 0x00000003
    }

    public enum ServiceState
    {
        Unknown = -1,
        NotFound = 0,
        Stopped = 1,
        Starting = 2,
        Stopping = 3,
        Running = 4,
        ContinuePending = 5,
        PausePending = 6,
        Paused = 7
    }

    [Flags]
    public enum StartupFlags
    {
        None = 0x0000,

        /// <summary>
        /// Check whether device is enrolled to console.
        /// </summary>
        Enrolled = 0x0002,
        NoWait = 0x0004,
        WithOmadm = 0x0008,
        WithoutOmadm = 0x0010,
    }

    [Flags]
    public enum StartupSteps
    {
        None = 0x0000,
        Setup = 0x0001,
        Startup = 0x0002,
        StartupDelayed = 0x0004,
        SessionLogon = 0x0008,
        SessionLogoff = 0x0010,
    }

    public enum TOKEN_TYPE
    {
        TokenPrimary = 1,
        TokenImpersonation = 2,
        Primary = TokenPrimary,
    }

    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute]
    public static class TokenPrivileges
    {
        public const string SeCreateTokenName = "SeCreateTokenPrivilege";
        public const string SeAssignPrimaryTokenName = "SeAssignPrimaryTokenPrivilege";
        public const string SeIncreaseQuotaName = "SeIncreaseQuotaPrivilege";
        public const string SeTcbName = "SeTcbPrivilege";
        public const string SeBackupName = "SeBackupPrivilege";
        public const string SeRestoreName = "SeRestorePrivilege";
    }

    public enum Win32AgentEvent
    {
        None,
        Initialize_PreSetup,
        Initialize_Setup,
        Initialize_SetupComplete,
        Initialize_EnrolledStartup,
        Initialize_StartBusinessThreads,
        Initialize_StartupDelayed,
        SessionChange_Logon,
        SessionChange_Logoff,
        SessionChange_ConsoleConnect,
        SessionChange_ConsoleDisconnect,
        SessionChange_RemoteConnect,
        SessionChange_RemoteDisconnect,
        NetworkChange_InternetAvailable,
        NetworkChange_InternetUnavailable,
        Service_Stopping,
        SessionChange_Lock,

        // The names the device sensor startup uses for the session events above; unlock is raised
        // on its own.
        LoggedOn = SessionChange_Logon,
        LoggingOff = SessionChange_Logoff,
        MachineSessionLocked = SessionChange_Lock,
        MachineSessionUnlocked = SessionChange_Lock + 1,
        // The start-up steps under the names their services use: the client communication start-up
        // is loaded at setup complete and starts the hub client on it.
        Post_Uninstallation = Initialize_SetupComplete,

        // Raised once the Hub module has been registered; the update manager starts on it (next
        // free number: the code does not settle one).
        ModuleRegistered = 19,
        // The agent lifecycle events the hub UI startup handles (next free numbers: the code does not settle them).
        Installation = 20,
        Upgrading = 21,
        Deregister = 22,
        // The events the BitLocker startup handles (next free numbers: the code does not settle them);
        // its start-up tasks run with the delayed start-up.
        DeviceMonitorChecks = 23,
        CamstoreDevicePollingStarted = 24,
        StartupTaskCompleted = Initialize_StartupDelayed,
        // The service's pipes, its communication host and the migrations loaded at setup start on setup,
        // before enrollment; "agent initialized" is the enrolled start-up; the business threads start
        // once enrolled, again after a reassignment (with its flag).
        Startup = Initialize_Setup,
        ProcessCommence = Initialize_Setup,
        AgentInitialized = Initialize_EnrolledStartup,
        WindowsServiceStarted = Initialize_StartBusinessThreads,
        EnrollmentStateComplete = Initialize_StartBusinessThreads,
        EnrollmentStateSuccessReassignment = Initialize_StartBusinessThreads,
        DeviceAssignment = Initialize_StartBusinessThreads,
        // The events the service business (BITS proxy, logs and SFD migrations, agent upgrade) handles
        // (next free numbers: the code does not settle them).
        HubCommunicationSettingsUpdate = 33,
        UserSwitch = 34,
        TimeZoneChanged = 35,
        DSMLogonScript = 36,
        AgentUpdated = 37,
        SfdPosteval = 38,
        // The events the device reassignment handles (next free numbers: the code does not settle them).
        Reassignment = 39,
        UserReassignmentCancellation = 40,
        EvviNoHubUiLaunchedEvent = 41,
        ReassignDevice = 42,
        OnLogOnRegisteredUserEvent = 43,
        OnUserTerminateEvent = 44,
        // The DSM orchestrator's enrollment package trigger and the UI startup's load event (next free
        // numbers: the code does not settle them). The user status migration starts with the delayed
        // start-up as the profile status one does, the external apps with the enrolled start-up they are
        // loaded on, the pending settings monitor on the network change the engine raises for settings.
        EnrollmentPackageUpdated = 45,
        CheckinInProgress = Initialize_StartupDelayed,
        WmiEvent = Initialize_EnrolledStartup,
        ConfigurationChangedEvent = NetworkChange_InternetAvailable,
        UiHostChanged = 49
    }
}
