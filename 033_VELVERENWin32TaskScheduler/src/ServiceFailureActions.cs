/*
 * Sequential layout with platform charset, for native calls; lpsaActions points to an unmanaged
 * block of cActions action entries.
 */
using System;
using System.Runtime.InteropServices;

namespace VELVEREN.Win32.TaskScheduler
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct ServiceFailureActions
    {
        public int dwResetPeriod;
        public string lpRebootMsg;
        public string lpCommand;
        public int cActions;
        public IntPtr lpsaActions;
    }
}
