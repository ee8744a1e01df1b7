using System;
using System.Security.Principal;
using System.Text;
using VELVEREN.Win32.Utilities.GenericHelper;
using static VELVEREN.Win32.Utilities.GenericHelper.DllImports;

namespace VELVEREN.Win32.Utilities
{
    /// <summary>
    /// The Windows API calls the agent makes (sessions, tokens, processes, MSI, Restart Manager), behind an
    /// interface so that callers can be given another implementation.
    /// </summary>
    public interface IDllImports
    {
        bool IsSystemContext { get; }

        WindowsIdentity CurrentIdentity { get; }

        int GetLastError();

        ulong GetTickCount64();

        bool CloseHandleWrapper(IntPtr handle);

        IntPtr GetCurrentThread();

        bool OpenThreadToken(IntPtr threadHandle, uint desiredAccess, bool openAsSelf, out IntPtr tokenHandle);

        bool OpenProcessTokenWrapper(IntPtr processHandle, uint desiredAccess, out IntPtr tokenHandle);

        IntPtr OpenProcessWrapper(ProcessAccess desiredAccess, bool inheritHandle, uint processId);

        bool ImpersonateSelf(SECURITY_IMPERSONATION_LEVEL impersonationLevel);

        bool RevertToSelf();

        bool LookupPrivilegeValue(string systemName, string name, out LUID luid);

        bool AdjustTokenPrivileges(IntPtr tokenHandle, bool disableAllPrivileges, ref TOKEN_PRIVILEGES newState, uint bufferLength, IntPtr previousState, IntPtr returnLength);

        bool DuplicateTokenExWrapper(IntPtr existingToken, uint desiredAccess, IntPtr tokenAttributes, int impersonationLevel, int tokenType, ref IntPtr newToken);

        bool CreateEnvironmentBlockWrapper(ref IntPtr environment, IntPtr token, bool inherit);

        bool DestroyEnvironmentBlockWrapper(IntPtr environment);

        bool CreateProcessAsUserWrapper(IntPtr token, string applicationName, string commandLine, IntPtr processAttributes, IntPtr threadAttributes, bool inheritHandles, uint creationFlags, IntPtr environment, string currentDirectory, ref STARTUPINFO startupInfo, out PROCESS_INFORMATION processInformation);

        bool CreateProcessWithTokenWWrapper(IntPtr token, int logonFlags, string applicationName, string commandLine, int creationFlags, IntPtr environment, string currentDirectory, ref STARTUPINFO startupInfo, out PROCESS_INFORMATION processInformation);

        bool WTSEnumerateSessionsWrapper(IntPtr server, int reserved, int version, ref IntPtr sessionInfo, ref int count);

        void WTSFreeMemoryWrapper(IntPtr memory);

        uint WTSGetActiveConsoleSessionIdWrapper();

        bool WTSQuerySessionInformationWrapper(IntPtr server, uint sessionId, WtsInfoClass infoClass, out IntPtr buffer, out int bytesReturned);

        bool WTSQueryUserTokenWrapper(uint sessionId, ref IntPtr token);

        bool Wow64DisableWow64FsRedirectionWrapper(ref IntPtr oldValue);

        bool Wow64RevertWow64FsRedirectionWrapper(IntPtr oldValue);

        int MsiEnumRelatedProducts(string upgradeCode, int reserved, uint index, StringBuilder productCode);

        uint MsiEnumRelatedProductsW(string upgradeCode, uint reserved, uint index, IntPtr productCode);

        int MsiGetProductInfo(string product, string property, StringBuilder value, ref int length);

        int MsiQueryProductStateW(IntPtr product);

        int RmStartSession(out uint sessionHandle, int flags, string sessionKey);

        int RmEndSession(uint sessionHandle);

        int RmRegisterResources(uint sessionHandle, uint fileCount, string[] fileNames, uint applicationCount, RM_UNIQUE_PROCESS[] applications, uint serviceCount, string[] serviceNames);

        int RmGetList(uint sessionHandle, out uint procInfoNeeded, ref uint procInfo, ref RM_PROCESS_INFO[] affectedApps, ref uint rebootReasons);
    }
}
