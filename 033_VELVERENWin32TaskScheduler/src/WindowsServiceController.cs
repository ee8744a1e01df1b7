namespace VELVEREN.Win32.TaskScheduler
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Service control manager and token calls (advapi32/kernel32) the service properties use.
    /// </summary>
    internal static class WindowsServiceController
    {
        internal const uint ServiceTypeNoChange = 0xFFFFFFFF;
        internal const uint ErrorControlNoChange = 0xFFFFFFFF;
        internal const int ScSetFailureActions = 2;
        internal const int ScSetFailureActionsFlag = 4;
        internal const int ScActionReboot = 2;
        internal const int TokenAdjustPrivileges = 0x0020;
        internal const int TokenQuery = 0x0008;
        internal const int SePrivilegeEnabled = 0x00000002;
        internal const string SeShutdownName = "SeShutdownPrivilege";

        internal enum ScOpenSCManager
        {
            SC_MANAGER_CONNECT = 0x0001
        }

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern SafeServiceHandle OpenSCManager(string machineName, string databaseName, int desiredAccess);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern SafeServiceHandle OpenService(SafeServiceHandle hSCManager, string serviceName, int desiredAccess);

        [DllImport("advapi32.dll", SetLastError = true)]
        internal static extern bool CloseServiceHandle(IntPtr hSCObject);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool ChangeServiceConfig(SafeServiceHandle hService, uint serviceType, uint startType, uint errorControl, string binaryPathName,
            string loadOrderGroup, IntPtr tagId, string dependencies, string serviceStartName, string password, string displayName);

        [DllImport("advapi32.dll", EntryPoint = "ChangeServiceConfig2W", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool ChangeServiceFailureActions(SafeServiceHandle hService, int infoLevel, ref ServiceFailureActions info);

        [DllImport("advapi32.dll", EntryPoint = "ChangeServiceConfig2W", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool FailureActionsOnNonCrashFailures(SafeServiceHandle hService, int infoLevel, ref ServiceFailureActionsFlag info);

        [DllImport("advapi32.dll", EntryPoint = "OpenProcessToken", SetLastError = true)]
        private static extern bool OpenProcessTokenNative(IntPtr processHandle, int desiredAccess, out IntPtr tokenHandle);

        internal static bool OpenProcessToken(IntPtr processHandle, int desiredAccess, out SafeTokenHandle tokenHandle)
        {
            var result = OpenProcessTokenNative(processHandle, desiredAccess, out var handle);
            tokenHandle = new SafeTokenHandle(handle);
            return result;
        }

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool LookupPrivilegeValue(string systemName, string name, ref long luid);

        [DllImport("advapi32.dll", SetLastError = true)]
        internal static extern bool AdjustTokenPrivileges(SafeTokenHandle tokenHandle, bool disableAllPrivileges, ref TokenPrivileges newState, int bufferLength, IntPtr previousState, ref int returnLength);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool CloseHandle(IntPtr handle);
    }
}
