namespace VELVEREN.Win32.Agent.Entity.Profiles
{
    public enum ProfileTarget
    {
        NATIVE_CLIENT,
        AGENT,
        BOTH
    }
}
