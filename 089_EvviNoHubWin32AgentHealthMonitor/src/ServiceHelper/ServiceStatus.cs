/*
 * Declares structs and an enum laid out for marshaling to native Win32 service-control and
 * token-privilege calls.
 */
using System;
using System.Runtime.InteropServices;

namespace EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.ServiceHelper
{
    /// <summary>
    /// CharSet.Auto marshals the two string fields as Unicode on current Windows.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct ServiceFailureActions
    {
        public int dwResetPeriod;
        public string lpRebootMsg;
        public string lpCommand;
        public int cActions;
        /// <summary>
        /// Points to an unmanaged array holding cActions ScAction entries.
        /// </summary>
        public IntPtr lpsaActions;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct ServiceFailureActionsFlag
    {
        public bool fFailureActionsOnNonCrashFailures;
    }

    /// <summary>
    /// Each entry pairs an action type with a delay; an array of these is referenced through
    /// lpsaActions.
    /// </summary>
    internal struct ScAction
    {
        public int Type;
        public int Delay;
    }

    public struct ServiceStatus
    {
        public int dwServiceType;
        public ServiceState dwCurrentState;
        public int dwControlsAccepted;
        public int dwWin32ExitCode;
        public int dwServiceSpecificExitCode;
        public int dwCheckPoint;
        public int dwWaitHint;
    }

    /// <summary>
    /// The values match the Win32 service state codes, from stopped (1) to paused (7).
    /// </summary>
    public enum ServiceState
    {
        ServiceStopped = 0x00000001,

        ServiceStartPending = 0x00000002,

        ServiceStopPending = 0x00000003,

        ServiceRunning = 0x00000004,

        ServiceContinuePending = 0x00000005,

        ServicePausePending = 0x00000006,

        ServicePaused = 0x00000007
    }

    /// <summary>
    /// The inline Privileges field has room for one entry, so this layout describes a single
    /// privilege with PrivilegeCount set to 1.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct TokenPrivileges
    {
        public int PrivilegeCount;
        public LuidAndAttributes Privileges;
    }

    internal struct LuidAndAttributes
    {
        public long Luid;
        public int Attributes;
    }
}
