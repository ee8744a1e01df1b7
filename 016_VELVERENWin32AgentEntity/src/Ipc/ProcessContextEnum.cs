namespace VELVEREN.Win32.Agent.Entity.Ipc
{
    public enum ProcessContextEnum
    {
        User,

        Admin,

        System
    }
}
