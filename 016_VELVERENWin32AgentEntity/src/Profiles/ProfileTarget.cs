namespace VELVEREN.Win32.Agent.Entity.Profiles
{
    public enum ProfileTarget
    {
        NATIVE_CLIENT,
        AGENT,
        BOTH,
        AgentLegacy,
        NativeLegacy,
        HubOnly,
        // Names the callers use for the members above.
        Native = NATIVE_CLIENT,
        Default = AGENT,
    }
}
