namespace VELVEREN.Win32.Utilities.OfflineDomainJoin
{
    public enum DomainJoinStatus
    {
        NotStarted = 1,
        Started,
        CompletedPendingReboot,
        AlreadyJoined,
        Completed,
        TimeOut,
        Error,

        // Named by the workflow's domain join event handler; numbered after the highest value.
        JoinCancelled,
        JoinFailedNeedReboot
    }
}
