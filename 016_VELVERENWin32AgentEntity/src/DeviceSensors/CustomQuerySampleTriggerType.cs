namespace VELVEREN.Win32.Agent.Entity.DeviceSensors
{
    public enum CustomQuerySampleTriggerType
    {
        UNKNOWN = 0,
        SCHEDULE = 1,
        EVENT = 2,
        Immediate = 3,
        // Names the callers use for the members above.
        None = UNKNOWN,
        Schedule = SCHEDULE,
        Event = EVENT,
    }
}
