namespace EvviNo.Hub.Win32Agent.HealthMonitoring.Entity.Service
{
    /// <summary>
    /// State of a Windows service as the service control manager reports it (winsvc.h
    /// SERVICE_STOPPED..SERVICE_RUNNING); NotInstalled when the service cannot be opened.
    /// </summary>
    public enum ServiceInstallState
    {
        NotInstalled = 0,
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4
    }

    /// <summary>
    /// Recovery action taken when a service fails (winsvc.h SC_ACTION_TYPE).
    /// </summary>
    public enum ScActionType
    {
        None = 0,
        Restart = 1
    }
}
