namespace VELVEREN.Win32.Agent.Entity
{
    public enum ScheduleBitlockerSuspendRepeatTypeEnum
    {
        Daily = 1,
        Weekly = 2,
        // Names the callers use for the members above.
        EveryDay = Daily,
        OnDays = Weekly,
    }
}
