namespace EvviNo.Hub.Win32Agent.Common
{
    /// <summary>
    /// The platform number of this agent in the management server's device-services paths
    /// (the same number the user lookup puts in its path).
    /// </summary>
    public static class Platform
    {
        public const int PlatformWindowsRugged = 12;
    }
}
