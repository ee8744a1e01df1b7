/*
 * Numbers the important-update handling modes from 1 to 4, from disabled to scheduled
 * installation.
 */
namespace VELVEREN.Windows.SystemAndSecurity.WindowsUpdate
{
    public enum ImportantUpdateOptions
    {
        Disable = 1,
        NotifyBeforeDownload = 2,
        NotifyBeforeInstallation = 3,
        ScheduledInstallation = 4,
    }
}
