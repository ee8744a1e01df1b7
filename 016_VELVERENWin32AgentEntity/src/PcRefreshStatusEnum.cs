namespace VELVEREN.Win32.Agent.Entity
{
    public enum PcRefreshStatusEnum
    {
        Unknown = 0,
        Success = 1,
        NetworkFailure = 2,
        ReInitializeAgent = 3,
        UnEnrollAgent = 4,
        // Names the callers use for the members above.
        Reinitialize = ReInitializeAgent,
        Unenroll = UnEnrollAgent,
    }
}
