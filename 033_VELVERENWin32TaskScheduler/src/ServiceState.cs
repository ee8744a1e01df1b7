/*
 * Service state codes 1 through 7, read from ServiceStatus.dwCurrentState; casting an unlisted
 * native value yields an enum value with no name.
 */
namespace VELVEREN.Win32.TaskScheduler
{
    /// <summary>
    /// https://msdn.microsoft.com/en-us/library/windows/desktop/ms685996(v=vs.85).aspx
    /// </summary>
    public enum ServiceState
    {
        ServiceStopped = 0x00000001,
        ServiceStartPending = 0x00000002,
        ServiceStopPending = 0x00000003,
        ServiceRunning = 0x00000004,
        ServiceContinuePending = 0x00000005,
        ServicePausePending = 0x00000006,
        ServicePaused = 0x00000007,
    }
}
