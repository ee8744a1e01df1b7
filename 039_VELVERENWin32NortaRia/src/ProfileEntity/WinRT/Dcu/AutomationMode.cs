namespace VELVEREN.Win32.NortaRia.ProfileEntity.WinRT.Dcu
{
    public enum AutomationMode
    {
        /// <summary>
        /// Check for and notify of available updates
        /// </summary>
        ScanNotify = 1,

        /// <summary>
        /// Download updates only
        /// </summary>
        ScanDownloadNotify = 2,

        /// <summary>
        /// Download, Install updates, and reboot
        /// </summary>
        ScanDownloadApplyReboot = 3,
    }
}
