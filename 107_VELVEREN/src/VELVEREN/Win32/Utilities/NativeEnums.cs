namespace VELVEREN.Win32.Utilities
{
    /// <summary>
    /// Security impersonation levels
    /// </summary>
    public enum SECURITY_IMPERSONATION_LEVEL
    {
        SecurityAnonymous = 0,
        SecurityIdentification = 1,
        SecurityImpersonation = 2,
        SecurityDelegation = 3
    }

    /// <summary>
    /// Type of an access token
    /// </summary>
    public enum TOKEN_TYPE
    {
        TokenPrimary = 1,
        TokenImpersonation = 2
    }

    /// <summary>
    /// Start type of a service
    /// </summary>
    public enum ServiceBootFlag
    {
        Start = 0,
        SystemStart = 1,
        AutoStart = 2,
        DemandStart = 3,
        Disabled = 4
    }

    /// <summary>
    /// Service configuration information levels
    /// </summary>
    public enum ServiceConfig
    {
        Description = 1
    }

    /// <summary>
    /// Severity of a service start failure
    /// </summary>
    public enum ServiceError
    {
        Ignore = 0,
        Normal = 1,
        Severe = 2,
        Critical = 3
    }

    /// <summary>
    /// Current state of a service
    /// </summary>
    public enum ServiceState
    {
        Unknown = -1,
        NotFound = 0,
        Stopped = 1,
        Starting = 2,
        Stopping = 3,
        Running = 4,
        ContinuePending = 5,
        PausePending = 6,
        Paused = 7
    }
}
