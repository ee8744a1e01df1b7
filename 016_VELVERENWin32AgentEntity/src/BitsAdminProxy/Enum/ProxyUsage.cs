namespace VELVEREN.Win32.Agent.Entity.BitsAdminProxy.Enum
{
    /// <summary>
    /// Access options for proxy usage.
    /// </summary>
    public enum ProxyUsage
    {
        /// <summary>
        /// Disable proxy usage, and connect to resources directly.
        /// </summary>
        NO_PROXY = 1,

        /// <summary>
        /// Automatically select proxy settings.
        /// </summary>
        AUTODETECT = 2,

        /// <summary>
        /// Use manual proxy list.
        /// </summary>
        MANUAL_PROXY = 3,

        /// <summary>
        /// Use a script to automatically select proxy.
        /// </summary>
        AUTOSCRIPT = 4,
        // Names the callers use for the members above.
        NOPROXY = NO_PROXY,
        MANUAL = MANUAL_PROXY,
    }
}
