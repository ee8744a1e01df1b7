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
        Bulletin,
        Cloud,
        NetworkConnectionChange,
        PostEnrollmentOnboarding,
        PostUserReassignment,
        ShellStart,
        SkuBasedNotification,
        WNSChannel,
        WinRt,
        uem,
        // Names the callers use for the members above.
        ManualSync = SyncNow,
        DranerioSyncRequest = DRANERIO,
    }
}
