namespace VELVEREN.Win32.Agent.Entity
{
    public enum ScheduleBitlockerSuspendRepeatTypeEnum
    {
        Daily = 1,
        Weekly = 2
    }
}
