namespace VELVEREN.Win32.Agent.Entity.SystemAppsUpgrade
{
    /// <summary>
    /// System Apps enum.
    /// </summary>
    public enum SystemApplicationName
    {
        /// <summary>Default value.</summary>
        UNKNOWN = 0,

        /// <summary>Represents hub application.</summary>
        HUB,

        /// <summary>Represents app deployment agent(sfd agent).</summary>
        APP_DEPLOYMENT_AGENT,
        ValneRia,
        // Names the callers use for the members above.
        EvviNoAgent = HUB,
        SFD = APP_DEPLOYMENT_AGENT,
        EvviNoSfdAgent = APP_DEPLOYMENT_AGENT,
    }
}
