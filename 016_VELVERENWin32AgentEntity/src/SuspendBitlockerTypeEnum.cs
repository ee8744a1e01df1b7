namespace VELVEREN.Win32.Agent.Entity
{
    public enum SuspendBitlockerTypeEnum
    {
        Schedule = 1,
        Custom = 2
    }
}
