namespace VELVEREN.Win32.Agent.Entity
{
    public enum ProfileExecutionContext
    {
        Unknown = 0, 
        User = 1, 
        Device = 2,
        Logon = 3,
        SystemProvisioning = 4,
        // Names the callers use for the members above.
        System = Device,
        SYSTEM = Device,
        Undefined = Unknown,
    }
}
