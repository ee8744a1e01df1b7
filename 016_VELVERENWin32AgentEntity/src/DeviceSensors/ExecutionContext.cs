namespace VELVEREN.Win32.Agent.Entity.DeviceSensors
{
    public enum ExecutionContext
    {
        UNKNOWN = 0,
        ADMIN = 1,
        SYSTEM = 2,
        USER = 3
    }
}
