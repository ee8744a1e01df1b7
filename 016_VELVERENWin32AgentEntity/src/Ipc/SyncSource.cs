namespace VELVEREN.Win32.Agent.Entity.Ipc
{
    /// <summary>
    /// Sync Source denotes the Source of Request which can be SyncNow/Internal Process etc.
    /// </summary>
    public enum SyncSource
    {
        UNKNOWN,

        SyncNow,

        InternalProcess,

        DRANERIO,

        Scheduler,
    }
}
