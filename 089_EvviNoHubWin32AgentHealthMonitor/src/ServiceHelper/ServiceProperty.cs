using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.ServiceHelper
{
    /// <summary>
    /// Sets a service's start mode, binary path and recovery (failure) actions through the service
    /// control manager.
    /// </summary>
    internal static class ServiceProperty
    {
        private const int ScManagerConnect = 0x0001;
        private const int ServiceAllAccess = 0xF01FF;
        private const uint ServiceNoChange = 0xFFFFFFFF;
        private const int ServiceConfigFailureActions = 2;
        private const int ServiceConfigFailureActionsFlag = 4;
        private const int ScActionReboot = 2;
        private const int TokenAdjustPrivileges = 0x0020;
        private const int TokenQuery = 0x0008;
        private const int SePrivilegeEnabled = 0x00000002;
        private const string SeShutdownName = "SeShutdownPrivilege";

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr OpenSCManager(string machineName, string databaseName, int desiredAccess);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr OpenService(IntPtr hSCManager, string serviceName, int desiredAccess);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool CloseServiceHandle(IntPtr hSCObject);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool ChangeServiceConfig(IntPtr hService, uint serviceType, uint startType, uint errorControl, string binaryPathName,
            string loadOrderGroup, IntPtr tagId, string dependencies, string serviceStartName, string password, string displayName);

        [DllImport("advapi32.dll", EntryPoint = "ChangeServiceConfig2W", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool ChangeServiceFailureActions(IntPtr hService, int infoLevel, ref ServiceFailureActions info);

        [DllImport("advapi32.dll", EntryPoint = "ChangeServiceConfig2W", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool FailureActionsOnNonCrashFailures(IntPtr hService, int infoLevel, ref ServiceFailureActionsFlag info);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool OpenProcessToken(IntPtr processHandle, int desiredAccess, out IntPtr tokenHandle);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool LookupPrivilegeValue(string systemName, string name, ref long luid);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool AdjustTokenPrivileges(IntPtr tokenHandle, bool disableAllPrivileges, ref TokenPrivileges newState, int bufferLength, IntPtr previousState, ref int returnLength);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);

        /// <summary>
        /// Sets the start mode and binary path of the service, then its recovery actions (each
        /// action's type and delay, the reset period, command and reboot message) and whether they
        /// also apply to non-crash failures.
        /// </summary>
        public static void ChangeServiceProperty(string scName, List<ScAction> scActions, int resetPeriod, string command, bool fFailureActionsOnNonCrashFailures, string rebootMsg, int serviceStartMode, string binPath)
        {
            IntPtr scmHandle = IntPtr.Zero, serviceHandle = IntPtr.Zero, scActionsPtr = IntPtr.Zero;
            try
            {
                scmHandle = OpenSCManager(null, null, ScManagerConnect);
                if (scmHandle == IntPtr.Zero)
                {
                    throw new Win32Exception();
                }

                serviceHandle = OpenService(scmHandle, scName, ServiceAllAccess);
                if (serviceHandle == IntPtr.Zero)
                {
                    throw new Win32Exception();
                }

                if (!ChangeServiceConfig(serviceHandle, ServiceNoChange, (uint)serviceStartMode, ServiceNoChange, binPath, null, IntPtr.Zero, null, null, null, null))
                {
                    throw new Win32Exception();
                }

                var actionsArray = new int[scActions.Count * 2];
                var isShutDownActionSet = false;
                for (var i = 0; i < scActions.Count; i++)
                {
                    actionsArray[i * 2] = scActions[i].Type;
                    actionsArray[i * 2 + 1] = scActions[i].Delay;
                    isShutDownActionSet |= scActions[i].Type == ScActionReboot;
                }

                if (isShutDownActionSet)
                {
                    GrantShutdownPrivilege();
                }

                scActionsPtr = Marshal.AllocHGlobal(actionsArray.Length * sizeof(int));
                Marshal.Copy(actionsArray, 0, scActionsPtr, actionsArray.Length);

                var serviceFailureActions = new ServiceFailureActions
                {
                    cActions = scActions.Count,
                    dwResetPeriod = resetPeriod,
                    lpCommand = command,
                    lpRebootMsg = rebootMsg,
                    lpsaActions = scActionsPtr
                };
                if (!ChangeServiceFailureActions(serviceHandle, ServiceConfigFailureActions, ref serviceFailureActions))
                {
                    throw new Win32Exception();
                }

                var actionsFlag = new ServiceFailureActionsFlag { fFailureActionsOnNonCrashFailures = fFailureActionsOnNonCrashFailures };
                if (!FailureActionsOnNonCrashFailures(serviceHandle, ServiceConfigFailureActionsFlag, ref actionsFlag))
                {
                    throw new Win32Exception();
                }
            }
            finally
            {
                if (serviceHandle != IntPtr.Zero)
                {
                    CloseServiceHandle(serviceHandle);
                }

                if (scmHandle != IntPtr.Zero)
                {
                    CloseServiceHandle(scmHandle);
                }

                if (scActionsPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(scActionsPtr);
                }
            }
        }

        /// <summary>
        /// A reboot recovery action needs the shutdown privilege in the calling process.
        /// </summary>
        private static void GrantShutdownPrivilege()
        {
            if (!OpenProcessToken(Process.GetCurrentProcess().Handle, TokenAdjustPrivileges | TokenQuery, out var processToken))
            {
                throw new Win32Exception();
            }

            try
            {
                long luid = 0L;
                if (!LookupPrivilegeValue(null, SeShutdownName, ref luid))
                {
                    throw new Win32Exception();
                }

                var tokenPrivileges = new TokenPrivileges { PrivilegeCount = 1 };
                tokenPrivileges.Privileges.Luid = luid;
                tokenPrivileges.Privileges.Attributes = SePrivilegeEnabled;
                var returnLength = 0;
                if (!AdjustTokenPrivileges(processToken, false, ref tokenPrivileges, 0, IntPtr.Zero, ref returnLength))
                {
                    throw new Win32Exception();
                }
            }
            finally
            {
                CloseHandle(processToken);
            }
        }
    }
}
