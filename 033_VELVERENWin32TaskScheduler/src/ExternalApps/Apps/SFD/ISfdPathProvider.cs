/*
 * Supplies the Sfd installer's path and version as strings.
 */
namespace VELVEREN.Win32.TaskScheduler.ExternalApps.Apps.Sfd
{
    public interface ISfdPathProvider
    {
        string GetSfdInstallerPath();
        string GetSfdInstallerVersion();
    }
}
