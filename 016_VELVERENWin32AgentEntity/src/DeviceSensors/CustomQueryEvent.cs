namespace VELVEREN.Win32.Agent.Entity.DeviceSensors
{
    public enum CustomQueryEvent
    {
        UNKNOWN = 0,
        LOGIN = 1,
        LOGOUT = 2,
        STARTUP = 3,
        USERSWITCH = 4
    }
}
