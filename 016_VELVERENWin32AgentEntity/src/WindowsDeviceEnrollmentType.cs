namespace VELVEREN.Win32.Agent.Entity
{
    public enum WindowsDeviceEnrollmentType
    {
        Unknown,
        Regular,
        Oobe,
        Byod,
        Auto,
        AgentSilent,
    }
}
