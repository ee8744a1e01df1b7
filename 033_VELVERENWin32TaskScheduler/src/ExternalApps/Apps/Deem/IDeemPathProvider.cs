/*
 * Supplies the Deem installer's path and version as strings.
 */
namespace VELVEREN.Win32.TaskScheduler.ExternalApps.Apps.Deem
{
    public interface IDeemPathProvider
    {
        string GetDeemInstallerPath();

        string GetDeemInstallerVersion();
    }
}
