namespace LanvaRen.UEM.SyncML.Generator.Model
{
    /// <summary>
    /// Biweise flag for specifying how to install an application.
    /// http://msdn.microsoft.com/en-us/subscriptions/securityapi/hh448040.aspx
    /// This flag is available from Windows OS 8.1 onwards
    /// </summary>
    public enum InstallPropertyFlags
    {
        /// <summary>
        /// Install application without asking to confirm on the client device
        /// </summary>
        AssumeManagement = 0x00000001,

        /// <summary>
        /// Install application and keep it under LanvaRen management. Could be installed and uninstalled locally on client device
        /// </summary>
        DesiredStateManagement = 0x00000002,

        /// <summary>
        /// Install application and hide notifications on the client device. Notifications include displaying typical UI confirmations and Windows Store progress UI
        /// </summary>
        HideNotifications = 0x00000004,
    }
}
