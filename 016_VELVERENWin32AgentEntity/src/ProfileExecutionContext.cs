namespace VELVEREN.Win32.Agent.Entity
{
    public enum ProfileExecutionContext
    {
        Unknown = 0, 
        User = 1, 
        Device = 2,
        Logon = 3,
        // Names the callers use for the members above.
        SystemProvisioning = Device,
        System = Device,
        SYSTEM = Device,
        Undefined = Unknown,
    }
}
