namespace VELVEREN.Win32.Agent.Entity.Ipc
{
    public enum ProcessContextEnum
    {
        User,

        Admin,

        System,
        Secure,
        SERVICE_SYSTEM_AND_CURRENT_PROCESS,
        // The service's own pipe, which users reach: the pipe security provider sets no access rules for it.
        Core,
        // Names the callers use for the members above.
        UI = User,
    }
}
