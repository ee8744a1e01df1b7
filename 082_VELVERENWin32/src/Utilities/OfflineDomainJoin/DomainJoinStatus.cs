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
        Error
    }
}
