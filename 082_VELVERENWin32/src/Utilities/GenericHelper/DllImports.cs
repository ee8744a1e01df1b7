using System;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using Microsoft.Win32.SafeHandles;

namespace VELVEREN.Win32.Utilities.GenericHelper
{
    /// <summary>
    /// The Windows API declarations the agent uses, and <see cref="IDllImports"/> over them.
    /// </summary>
    public class DllImports : IDllImports
    {
        public const uint TOKEN_QUERY = 0x0008;
        public const uint TOKEN_ADJUST_PRIVILEGES = 0x0020;
        public const uint SE_PRIVILEGE_DISABLED = 0x00000000;
        public const uint SE_PRIVILEGE_ENABLED = 0x00000002;
        public static readonly IntPtr WTS_CURRENT_SERVER_HANDLE = IntPtr.Zero;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct STARTUPINFO
        {
            public int cb;
            public string lpReserved;
            public string lpDesktop;
            public string lpTitle;
            public int dwX;
            public int dwY;
            public int dwXSize;
            public int dwYSize;
            public int dwXCountChars;
            public int dwYCountChars;
            public int dwFillAttribute;
            public int dwFlags;
            public short wShowWindow;
            public short cbReserved2;
            public IntPtr lpReserved2;
            public IntPtr hStdInput;
            public IntPtr hStdOutput;
            public IntPtr hStdError;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct PROCESS_INFORMATION
        {
            public IntPtr hProcess;
            public IntPtr hThread;
            public uint dwProcessId;
            public uint dwThreadId;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct WTS_SESSION_INFO
        {
            public uint SessionID;
            [MarshalAs(UnmanagedType.LPStr)]
            public string pWinStationName;
            public WTS_CONNECTSTATE_CLASS State;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct TOKEN_PRIVILEGES
        {
            public uint PrivilegeCount;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public LUID_AND_ATTRIBUTES[] Privileges;
        }

        public bool IsSystemContext
        {
            get
            {
                using (var identity = WindowsIdentity.GetCurrent())
                {
                    return identity.IsSystem;
                }
            }
        }

        public WindowsIdentity CurrentIdentity => WindowsIdentity.GetCurrent();

        public int GetLastError() => Marshal.GetLastWin32Error();

        ulong IDllImports.GetTickCount64() => GetTickCount64();

        public bool CloseHandleWrapper(IntPtr handle) => CloseHandle(handle);

        IntPtr IDllImports.GetCurrentThread() => GetCurrentThread();

        bool IDllImports.OpenThreadToken(IntPtr threadHandle, uint desiredAccess, bool openAsSelf, out IntPtr tokenHandle) => OpenThreadToken(threadHandle, desiredAccess, openAsSelf, out tokenHandle);

        public bool OpenProcessTokenWrapper(IntPtr processHandle, uint desiredAccess, out IntPtr tokenHandle) => OpenProcessToken(processHandle, desiredAccess, out tokenHandle);

        public IntPtr OpenProcessWrapper(ProcessAccess desiredAccess, bool inheritHandle, uint processId) => OpenProcess(desiredAccess, inheritHandle, processId);

        bool IDllImports.ImpersonateSelf(SECURITY_IMPERSONATION_LEVEL impersonationLevel) => ImpersonateSelf(impersonationLevel);

        bool IDllImports.RevertToSelf() => RevertToSelf();

        bool IDllImports.LookupPrivilegeValue(string systemName, string name, out LUID luid) => LookupPrivilegeValue(systemName, name, out luid);

        bool IDllImports.AdjustTokenPrivileges(IntPtr tokenHandle, bool disableAllPrivileges, ref TOKEN_PRIVILEGES newState, uint bufferLength, IntPtr previousState, IntPtr returnLength) =>
            AdjustTokenPrivileges(tokenHandle, disableAllPrivileges, ref newState, bufferLength, previousState, returnLength);

        public bool DuplicateTokenExWrapper(IntPtr existingToken, uint desiredAccess, IntPtr tokenAttributes, int impersonationLevel, int tokenType, ref IntPtr newToken) =>
            DuplicateTokenEx(existingToken, desiredAccess, tokenAttributes, impersonationLevel, tokenType, ref newToken);

        public bool CreateEnvironmentBlockWrapper(ref IntPtr environment, IntPtr token, bool inherit) => CreateEnvironmentBlock(ref environment, token, inherit);

        public bool DestroyEnvironmentBlockWrapper(IntPtr environment) => DestroyEnvironmentBlock(environment);

        public bool CreateProcessAsUserWrapper(IntPtr token, string applicationName, string commandLine, IntPtr processAttributes, IntPtr threadAttributes, bool inheritHandles, uint creationFlags, IntPtr environment, string currentDirectory, ref STARTUPINFO startupInfo, out PROCESS_INFORMATION processInformation) =>
            CreateProcessAsUser(token, applicationName, commandLine, processAttributes, threadAttributes, inheritHandles, creationFlags, environment, currentDirectory, ref startupInfo, out processInformation);

        public bool CreateProcessWithTokenWWrapper(IntPtr token, int logonFlags, string applicationName, string commandLine, int creationFlags, IntPtr environment, string currentDirectory, ref STARTUPINFO startupInfo, out PROCESS_INFORMATION processInformation) =>
            CreateProcessWithTokenW(token, logonFlags, applicationName, commandLine, creationFlags, environment, currentDirectory, ref startupInfo, out processInformation);

        public bool WTSEnumerateSessionsWrapper(IntPtr server, int reserved, int version, ref IntPtr sessionInfo, ref int count) => WTSEnumerateSessions(server, reserved, version, ref sessionInfo, ref count);

        public void WTSFreeMemoryWrapper(IntPtr memory) => WTSFreeMemory(memory);

        public uint WTSGetActiveConsoleSessionIdWrapper() => WTSGetActiveConsoleSessionId();

        public bool WTSQuerySessionInformationWrapper(IntPtr server, uint sessionId, WtsInfoClass infoClass, out IntPtr buffer, out int bytesReturned) =>
            WTSQuerySessionInformation(server, sessionId, infoClass, out buffer, out bytesReturned);

        public bool WTSQueryUserTokenWrapper(uint sessionId, ref IntPtr token) => WTSQueryUserToken(sessionId, ref token);

        public bool Wow64DisableWow64FsRedirectionWrapper(ref IntPtr oldValue) => Wow64DisableWow64FsRedirection(ref oldValue);

        public bool Wow64RevertWow64FsRedirectionWrapper(IntPtr oldValue) => Wow64RevertWow64FsRedirection(oldValue);

        int IDllImports.MsiEnumRelatedProducts(string upgradeCode, int reserved, uint index, StringBuilder productCode) => MsiEnumRelatedProducts(upgradeCode, reserved, index, productCode);

        uint IDllImports.MsiEnumRelatedProductsW(string upgradeCode, uint reserved, uint index, IntPtr productCode) => MsiEnumRelatedProductsW(upgradeCode, reserved, index, productCode);

        int IDllImports.MsiGetProductInfo(string product, string property, StringBuilder value, ref int length) => MsiGetProductInfo(product, property, value, ref length);

        int IDllImports.MsiQueryProductStateW(IntPtr product) => MsiQueryProductStateW(product);

        int IDllImports.RmStartSession(out uint sessionHandle, int flags, string sessionKey) => RmStartSession(out sessionHandle, flags, sessionKey);

        int IDllImports.RmEndSession(uint sessionHandle) => RmEndSession(sessionHandle);

        int IDllImports.RmRegisterResources(uint sessionHandle, uint fileCount, string[] fileNames, uint applicationCount, RM_UNIQUE_PROCESS[] applications, uint serviceCount, string[] serviceNames) =>
            RmRegisterResources(sessionHandle, fileCount, fileNames, applicationCount, applications, serviceCount, serviceNames);

        int IDllImports.RmGetList(uint sessionHandle, out uint procInfoNeeded, ref uint procInfo, ref RM_PROCESS_INFO[] affectedApps, ref uint rebootReasons)
        {
            var apps = affectedApps ?? new RM_PROCESS_INFO[0];
            var result = RmGetList(sessionHandle, out procInfoNeeded, ref procInfo, apps, ref rebootReasons);
            affectedApps = apps;
            return result;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern IntPtr OpenProcess(ProcessAccess desiredAccess, bool inheritHandle, uint processId);

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool QueryFullProcessImageName(SafeProcessHandle process, int flags, StringBuilder exeName, ref int size);

        [DllImport("kernel32.dll")]
        private static extern ulong GetTickCount64();

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);

        [DllImport("kernel32.dll")]
        private static extern IntPtr GetCurrentThread();

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool Wow64DisableWow64FsRedirection(ref IntPtr oldValue);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool Wow64RevertWow64FsRedirection(IntPtr oldValue);

        [DllImport("kernel32.dll")]
        private static extern uint WTSGetActiveConsoleSessionId();

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool OpenThreadToken(IntPtr threadHandle, uint desiredAccess, bool openAsSelf, out IntPtr tokenHandle);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool OpenProcessToken(IntPtr processHandle, uint desiredAccess, out IntPtr tokenHandle);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool ImpersonateSelf(SECURITY_IMPERSONATION_LEVEL impersonationLevel);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool RevertToSelf();

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool LookupPrivilegeValue(string systemName, string name, out LUID luid);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool AdjustTokenPrivileges(IntPtr tokenHandle, bool disableAllPrivileges, ref TOKEN_PRIVILEGES newState, uint bufferLength, IntPtr previousState, IntPtr returnLength);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool DuplicateTokenEx(IntPtr existingToken, uint desiredAccess, IntPtr tokenAttributes, int impersonationLevel, int tokenType, ref IntPtr newToken);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool CreateProcessAsUser(IntPtr token, string applicationName, string commandLine, IntPtr processAttributes, IntPtr threadAttributes, bool inheritHandles, uint creationFlags, IntPtr environment, string currentDirectory, ref STARTUPINFO startupInfo, out PROCESS_INFORMATION processInformation);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool CreateProcessWithTokenW(IntPtr token, int logonFlags, string applicationName, string commandLine, int creationFlags, IntPtr environment, string currentDirectory, ref STARTUPINFO startupInfo, out PROCESS_INFORMATION processInformation);

        [DllImport("userenv.dll", SetLastError = true)]
        private static extern bool CreateEnvironmentBlock(ref IntPtr environment, IntPtr token, bool inherit);

        [DllImport("userenv.dll", SetLastError = true)]
        private static extern bool DestroyEnvironmentBlock(IntPtr environment);

        [DllImport("wtsapi32.dll", SetLastError = true)]
        private static extern bool WTSEnumerateSessions(IntPtr server, int reserved, int version, ref IntPtr sessionInfo, ref int count);

        [DllImport("wtsapi32.dll")]
        private static extern void WTSFreeMemory(IntPtr memory);

        [DllImport("wtsapi32.dll", SetLastError = true)]
        private static extern bool WTSQuerySessionInformation(IntPtr server, uint sessionId, WtsInfoClass infoClass, out IntPtr buffer, out int bytesReturned);

        [DllImport("wtsapi32.dll", SetLastError = true)]
        private static extern bool WTSQueryUserToken(uint sessionId, ref IntPtr token);

        [DllImport("msi.dll", CharSet = CharSet.Unicode)]
        private static extern int MsiEnumRelatedProducts(string upgradeCode, int reserved, uint index, StringBuilder productCode);

        [DllImport("msi.dll", CharSet = CharSet.Unicode)]
        private static extern uint MsiEnumRelatedProductsW(string upgradeCode, uint reserved, uint index, IntPtr productCode);

        [DllImport("msi.dll", CharSet = CharSet.Unicode)]
        private static extern int MsiGetProductInfo(string product, string property, StringBuilder value, ref int length);

        [DllImport("msi.dll", CharSet = CharSet.Unicode)]
        private static extern int MsiQueryProductStateW(IntPtr product);

        [DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode)]
        private static extern int RmStartSession(out uint sessionHandle, int flags, string sessionKey);

        [DllImport("rstrtmgr.dll")]
        private static extern int RmEndSession(uint sessionHandle);

        [DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode)]
        private static extern int RmRegisterResources(uint sessionHandle, uint fileCount, string[] fileNames, uint applicationCount, RM_UNIQUE_PROCESS[] applications, uint serviceCount, string[] serviceNames);

        [DllImport("rstrtmgr.dll")]
        private static extern int RmGetList(uint sessionHandle, out uint procInfoNeeded, ref uint procInfo, [In, Out] RM_PROCESS_INFO[] affectedApps, ref uint rebootReasons);
    }

    /// <summary>
    /// WTS_INFO_CLASS (wtsapi32.h).
    /// </summary>
    public enum WtsInfoClass
    {
        WTSInitialProgram,
        WTSApplicationName,
        WTSWorkingDirectory,
        WTSOEMId,
        WTSSessionId,
        WTSUserName,
        WTSWinStationName,
        WTSDomainName,
    }

    /// <summary>
    /// WTS_CONNECTSTATE_CLASS (wtsapi32.h).
    /// </summary>
    public enum WTS_CONNECTSTATE_CLASS
    {
        WTSActive,
        WTSConnected,
        WTSConnectQuery,
        WTSShadow,
        WTSDisconnected,
        WTSIdle,
        WTSListen,
        WTSReset,
        WTSDown,
        WTSInit,
    }

    /// <summary>
    /// Token access rights (winnt.h TOKEN_*).
    /// </summary>
    [Flags]
    public enum TOKEN_ACCESS : uint
    {
        TOKEN_ASSIGN_PRIMARY = 0x0001,
        TOKEN_DUPLICATE = 0x0002,
        TOKEN_QUERY = 0x0008,
        TOKEN_ADJUST_DEFAULT = 0x0080,
        TOKEN_ADJUST_SESSIONID = 0x0100,
    }

    /// <summary>
    /// Process creation flags (winbase.h).
    /// </summary>
    [Flags]
    public enum CREATE : uint
    {
        CREATE_NEW_CONSOLE = 0x00000010,
        CREATE_UNICODE_ENVIRONMENT = 0x00000400,
        CREATE_NO_WINDOW = 0x08000000,
    }

    /// <summary>
    /// Process creation flags of CreateProcessWithTokenW.
    /// </summary>
    [Flags]
    public enum CreateProcessFlags : uint
    {
        CREATE_NEW_CONSOLE = 0x00000010,
    }

    /// <summary>
    /// Logon flags of CreateProcessWithTokenW.
    /// </summary>
    public enum EnumLogonFlags
    {
        LOGON_NETCREDENTIALS_ONLY = 0x00000002,
    }
}
