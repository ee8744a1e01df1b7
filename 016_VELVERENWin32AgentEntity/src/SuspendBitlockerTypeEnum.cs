namespace VELVEREN.Win32.Agent.Entity
{
    public enum SuspendBitlockerTypeEnum
    {
        Schedule = 1,
        Custom = 2,
        ImmediatelySuspend = 3,
        // Names the callers use for the members above.
        ScheduledSuspend = Schedule,
        CustomSuspend = Custom,
    }
}
