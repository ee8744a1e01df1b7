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
        WebSite,
        LocalPersistentProvisioning,
        // Names the callers use for the members above.
        SilentEnrollment = AgentSilent,
    }
}
