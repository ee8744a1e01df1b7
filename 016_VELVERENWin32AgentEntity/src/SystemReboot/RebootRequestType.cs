namespace VELVEREN.Win32.Agent.Entity.SystemReboot
{
    /// <summary>
    /// Request for reboot types.
    /// </summary>
    public enum RebootRequestType
    {
        /// <summary>
        /// Triggered by download and install baseline.
        /// </summary>
        AppsToReboot = 0,

        /// <summary>
        /// Applications installed.
        /// </summary>
        AppsInstalled,

        /// <summary>
        /// Applications uninstalled.
        /// </summary>
        AppsUninstalled,

        /// <summary>
        /// Reboot Now.
        /// </summary>
        RebootNow,
        ResetReboot,
        StopReboot,
        // Names the callers use for the members above.
        InitiateReboot = RebootNow,
        UpdateApps = AppsToReboot,
    }
}
