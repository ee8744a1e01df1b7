/*
 * Service status record as seven sequential 32-bit fields, with the current state typed as
 * ServiceState.
 */
namespace VELVEREN.Win32.TaskScheduler
{
    /// <summary>
    /// https://msdn.microsoft.com/en-us/library/windows/desktop/ms685996(v=vs.85).aspx
    /// </summary>
    public struct ServiceStatus
    {
        public int dwServiceType;
        public ServiceState dwCurrentState;
        public int dwControlsAccepted;
        public int dwWin32ExitCode;
        public int dwServiceSpecificExitCode;
        public int dwCheckPoint;
        public int dwWaitHint;
    };
}
