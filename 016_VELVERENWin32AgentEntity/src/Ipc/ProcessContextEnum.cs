namespace VELVEREN.Win32.Agent.Entity.Ipc
{
    public enum ProcessContextEnum
    {
        User,

        Admin,

        System,
        Secure,
        SERVICE_SYSTEM_AND_CURRENT_PROCESS,
        // Names the callers use for the members above.
        Core = System,
        UI = User,
    }
}
