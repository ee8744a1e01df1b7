namespace VELVEREN.Win32.Utilities
{
    /// <summary>
    /// State of the agent service that the Hub checks before it talks to it (kept in the registry by <see cref="HubAgentStatus"/>).
    /// </summary>
    public enum HubAgentStatusType
    {
        Unknown,
        ServiceStarting,
        Active,
        ServiceStopStarted,
    }
}
