namespace VELVEREN.Win32.Agent.Entity
{
    public enum ProfileExecutionContext
    {
        Unknown = 0, 
        User = 1, 
        Device = 2
    }
}
