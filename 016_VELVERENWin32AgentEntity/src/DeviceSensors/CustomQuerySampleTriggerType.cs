namespace VELVEREN.Win32.Agent.Entity.DeviceSensors
{
    public enum CustomQuerySampleTriggerType
    {
        UNKNOWN = 0,
        SCHEDULE = 1,
        EVENT = 2
    }
}
