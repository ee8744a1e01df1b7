/*
 * Reconfigures an installed Windows service through the service control manager. It connects to
 * the manager, opens the named service, and changes the service's start mode and executable path.
 * It then sets the recovery actions, reset period, command and reboot message, and whether those
 * actions also apply to non-crash failures. When any action is a reboot, shutdown privilege is
 * first enabled on the current process token. Each failing native call throws a Win32Exception,
 * and handles and unmanaged memory are released in finally blocks.
 */
namespace VELVEREN.Win32.TaskScheduler
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Win32 service properties.
    /// </summary>
    internal class ServiceProperty
    {
        /// <summary>
        /// Change Service Property.
        /// </summary>
        /// <param name="scName">Service Name.</param>
        /// <param name="scActions">Service actions.</param>
        /// <param name="resetPeriod">Number of seconds (time span to reset period).</param>
        /// <param name="command">Command to be executed when service is terminated.</param>
        /// <param name="fFailureActionsOnNonCrashFailures">True to perform recovery action on non crash errors else false.</param>
        /// <param name="rebootMsg">Reboot message when service crashes.</param>
        /// <param name="serviceStartMode">Service start mode.</param>
        /// <param name="binPath">Executable path.</param>
        public static void ChangeServiceProperty(string scName, List<ScAction> scActions, int resetPeriod, string command, bool fFailureActionsOnNonCrashFailures, string rebootMsg, int serviceStartMode, string binPath)
        {
            // Declared outside the try so the finally block can release whatever was obtained
            // before a failure.
            SafeServiceHandle scmHandle = null, serviceHandle = null;
            IntPtr scActionsPtr = IntPtr.Zero;
            try
            {
                scmHandle = WindowsServiceController.OpenSCManager(null, null, (int)WindowsServiceController.ScOpenSCManager.SC_MANAGER_CONNECT);
                if (scmHandle.IsInvalid)
                {
                    throw new Win32Exception();
                }

                // SERVICE_ALL_ACCESS
                serviceHandle = WindowsServiceController.OpenService(
                      scmHandle,
                      scName,
                      0xF01FF);

                if (serviceHandle.IsInvalid)
                {
                    throw new Win32Exception();
                }

                // The no-change constants and the null and zero arguments leave the other settings
                // as they are, so this call changes only the start mode and the binary path.
                if (!WindowsServiceController.ChangeServiceConfig(
                    serviceHandle,
                    WindowsServiceController.ServiceTypeNoChange,
                    (uint)serviceStartMode,
                    WindowsServiceController.ErrorControlNoChange,
                    binPath,
                    null,
                    IntPtr.Zero,
                    null,
                    null,
                    null,
                    null))
                {
                    throw new Win32Exception();
                }

                // Configure recovery action.
                var actionCount = scActions.Count;
                // Each action takes two ints, type then delay, laid out back to back: two actions
                // give a four-element array [type0, delay0, type1, delay1]. An empty list gives an
                // empty array and an action count of zero.
                int[] actionsArray = new int[actionCount * 2];
                bool isShutDownActionSet = false;
                var dataToSet = 0;

                foreach (var item in scActions)
                {
                    actionsArray[dataToSet] = item.Type;
                    // The pre-increment writes the delay into the slot after the type, and the
                    // following increment moves to the start of the next pair.
                    actionsArray[++dataToSet] = item.Delay;
                    dataToSet++;

                    if (item.Type == WindowsServiceController.ScActionReboot)
                    {
                        isShutDownActionSet = true;
                    }
                }
                
                // Setting a reboot action needs shutdown privilege, so it is enabled before the
                // failure actions are written.
                if (isShutDownActionSet)
                {
                    GrantShutdownPrivilege();
                }

                // The pairs are copied into unmanaged memory because the failure-actions structure
                // refers to them by pointer. The block stays allocated until the native call has
                // returned and is freed in the finally block.
                scActionsPtr = Marshal.AllocHGlobal(actionsArray.Length * Marshal.SizeOf(typeof(int)));
                Marshal.Copy(actionsArray, 0, scActionsPtr, actionsArray.Length);

                // cActions counts actions, not ints, so it is half the array length.
                var serviceFailureActions = new ServiceFailureActions
                {
                    cActions = actionCount,
                    dwResetPeriod = resetPeriod,
                    lpCommand = command,
                    lpRebootMsg = rebootMsg,
                    lpsaActions = scActionsPtr
                };

                if (!WindowsServiceController.ChangeServiceFailureActions(
                    serviceHandle,
                    WindowsServiceController.ScSetFailureActions,
                    ref serviceFailureActions))
                {
                    throw new Win32Exception();
                }

                // The non-crash flag is set by a separate native call after the actions
                // themselves.
                var actionsFlag = new ServiceFailureActionsFlag()
                {
                    fFailureActionsOnNonCrashFailures = fFailureActionsOnNonCrashFailures
                };

                if (!WindowsServiceController.FailureActionsOnNonCrashFailures(
                    serviceHandle,
                    WindowsServiceController.ScSetFailureActionsFlag,
                    ref actionsFlag))
                {
                    throw new Win32Exception();
                }
            }
            finally
            {
                // Both handles and the buffer are released here, on success or on any exception
                // thrown above.
                if (scmHandle != null && !scmHandle.IsInvalid)
                {
                    scmHandle.Dispose();
                }

                if (serviceHandle != null && !serviceHandle.IsInvalid)
                {
                    serviceHandle.Dispose();
                }

                if (scActionsPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(scActionsPtr);
                }
            }
        }

        /// <summary>
        /// Grant shut down privilege to restart when service crashes.
        /// </summary>
        private static void GrantShutdownPrivilege()
        {
            SafeTokenHandle processToken = null;
            try
            {
                // The token is opened with adjust and query rights, which the privilege change
                // below needs.
                if (!WindowsServiceController.OpenProcessToken(
                     Process.GetCurrentProcess().Handle,
                    WindowsServiceController.TokenAdjustPrivileges | WindowsServiceController.TokenQuery,
                    out processToken))
                {
                    throw new Win32Exception();
                }

                long luId = 0L;
                // The privilege's locally unique id is looked up by name; null selects the local
                // system.
                if (!WindowsServiceController.LookupPrivilegeValue(null, WindowsServiceController.SeShutdownName, ref luId))
                {
                    throw new Win32Exception();
                }

                // A single privilege entry is filled in and marked enabled.
                var tokenPrivileges = new TokenPrivileges()
                {
                    PrivilegeCount = 1
                };
                tokenPrivileges.Privileges.Luid = luId;
                tokenPrivileges.Privileges.Attributes = WindowsServiceController.SePrivilegeEnabled;

                var returnLength = 0;
                // Passing false leaves the other privileges unchanged, and the zero length with a
                // null pointer means the previous state is not returned.
                if (!WindowsServiceController.AdjustTokenPrivileges(processToken, false, ref tokenPrivileges, 0, IntPtr.Zero, ref returnLength))
                {
                    throw new Win32Exception();
                }
            }
            finally
            {
                // The token handle is disposed whether or not enabling the privilege succeeded.
                if (processToken != null && !processToken.IsInvalid)
                {
                    processToken.Dispose();
                }
            }
        }
    }
}
