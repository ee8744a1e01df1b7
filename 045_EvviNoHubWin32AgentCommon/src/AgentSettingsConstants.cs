namespace EvviNo.Hub.Win32Agent.Common
{
    /// <summary>
    /// Keys of the agent settings the enrollment reads and writes (and of the settings the server sends).
    /// </summary>
    public static class AgentSettingsConstants
    {
        public const string AuthenticationToken = "AuthenticationToken";
        public const string UDID = "UDID";
        public const string AgentBehaviour = "AgentBehaviour";
        public const string AgentHostType = "AgentHostType";
        public const string HubOnlyEnrollmentWithoutUserSession = "HubOnlyEnrollmentWithoutUserSession";
        public const string StagingMode = "StagingMode";
    }

    /// <summary>
    /// Keys under which the agent stores device data in its settings.
    /// </summary>
    public static class DataKeys
    {
        public const string Udid = "Udid";
    }
}
