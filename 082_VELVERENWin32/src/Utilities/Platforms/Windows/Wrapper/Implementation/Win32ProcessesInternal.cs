/*
 * Asks the Windows Restart Manager which processes hold a given file and returns them as Process
 * objects. GetProcessesHoldingResource opens a session, registers the one path, and calls
 * RmGetList with no buffer to learn the count. When there are locking processes, it hands the
 * still-open session to EnumerateProcesses, which calls RmGetList again with an array of that
 * size. The session is always ended in the finally block, and a failed Restart Manager call raises
 * InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Implementation
{
    public class Win32ProcessesInternal : IWin32ProcessesInternal
    {
        [DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode)]
        static extern int RmRegisterResources(uint pSessionHandle,
            uint nFiles,
            string[] rgsFilenames,
            uint nApplications,
            [In] RmUniqueProcess[] rgApplications,
            uint nServices,
            string[] rgsServiceNames);

        [DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode)]
        static extern int RmStartSession(out uint pSessionHandle, int dwSessionFlags, string strSessionKey);

        [DllImport("rstrtmgr.dll")]
        static extern int RmEndSession(uint pSessionHandle);

        [DllImport("rstrtmgr.dll")]
        static extern int RmGetList(uint dwSessionHandle,
            out uint pnProcInfoNeeded,
            ref uint pnProcInfo,
            [In, Out] RmProcessInfo[] rgAffectedApps,
            ref uint lpdwRebootReasons);

        const int RmRebootReasonNone = 0;
        const int CchRmMaxAppName = 255;
        const int CchRmMaxSvcName = 63;

        enum RM_APP_TYPE
        {
            RmUnknownApp = 0,
            RmMainWindow = 1,
            RmOtherWindow = 2,
            RmService = 3,
            RmExplorer = 4,
            RmConsole = 5,
            RmCritical = 1000
        }

        /// <summary>
        /// This layout must match the native process info record exactly. Names are inline buffers
        /// of 256 and 64 characters including the terminator, and Restartable is marshalled as a
        /// four-byte BOOL.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct RmProcessInfo
        {
            public RmUniqueProcess Process;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CchRmMaxAppName + 1)]
            public string AppName;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CchRmMaxSvcName + 1)]
            public string ServiceShortName;

            public RM_APP_TYPE ApplicationType;
            public uint AppStatus;
            public uint TSSessionId;

            [MarshalAs(UnmanagedType.Bool)]
            public bool Restartable;
        }

        /// <summary>
        /// Process id plus process start time, in the native layout.
        /// </summary>
        struct RmUniqueProcess
        {
            public int ProcessId;
            public System.Runtime.InteropServices.ComTypes.FILETIME ProcessStartTime;
        }

        public List<Process> GetProcessesHoldingResource(string path)
        {
            // Each call uses a fresh GUID as its session key, so calls running at the same time
            // get separate sessions.
            string key = Guid.NewGuid().ToString();
            int res;
            uint sessionHandle;
            res = RmStartSession(out sessionHandle, 0, key);

            if (res != 0)
            {
                throw new InvalidOperationException("Could not begin restart session.  Unable to determine file locker.");
            }

            try
            {
                uint pnProcInfoNeeded = 0, pnProcInfo = 0, lpdwRebootReasons = RmRebootReasonNone;

                string[] resources = { path }; // Just checking on one resource.

                res = RmRegisterResources(sessionHandle, (uint)resources.Length, resources, 0, null, 0, null);

                if (res != 0)
                {
                    throw new InvalidOperationException("Could not register resource.");
                }

                //Note this call requires elevation to succesfully check if some system files are locked
                res = RmGetList(sessionHandle, out pnProcInfoNeeded, ref pnProcInfo, null, ref lpdwRebootReasons);

                // 234 means there are locking processes and pnProcInfoNeeded holds their count. A
                // zero means none were found, and the method falls through to an empty list.
                if (res == 234)
                {
                    // ERROR_MORE_DATA - We need more space
                    return EnumerateProcesses(pnProcInfoNeeded, sessionHandle, lpdwRebootReasons);
                }
                if (res != 0)
                {
                    throw new InvalidOperationException("Could not list processes locking resource. Failed to get size of result.");
                }
            }
            finally
            {
                // This runs after the return expression that calls EnumerateProcesses has been
                // evaluated, so the session is still open during the second query.
                RmEndSession(sessionHandle);
            }

            return new List<Process>();
        }

        private static List<Process> EnumerateProcesses(uint pnProcInfoNeeded, uint handle, uint lpdwRebootReasons)
        {
            var processes = new List<Process>();
            var processInfo = new RmProcessInfo[pnProcInfoNeeded];
            // pnProcInfoNeeded is passed as the capacity of the array, and on success RmGetList
            // writes the actual count back into lpdwRebootReasonsRef, which bounds the loop. If
            // more locking processes appeared since the first call, this call does not return 0
            // and the method throws.
            uint lpdwRebootReasonsRef = pnProcInfoNeeded;

            if (RmGetList(handle, out pnProcInfoNeeded,
                ref lpdwRebootReasonsRef, processInfo, ref lpdwRebootReasons) == 0)
            {
                for (int i = 0; i < lpdwRebootReasonsRef; i++)
                {
                    try
                    {
                        // Only the id is used; the start time in the record is not compared.
                        processes.Add(Process.GetProcessById(processInfo[i].Process.ProcessId));
                    }
                    catch (ArgumentException) { } //catch the error -- in case the process is no longer running
                }
            }
            else
            {
                throw new InvalidOperationException("Could not list processes locking resource.");
            }

            return processes;
        }
    }
}
