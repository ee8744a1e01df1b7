/*
 * Declares DEM helpers: locating the bundled installer, uninstalling, detecting a standalone
 * install and ensuring config files.
 */
using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities.Dem
{
    public interface IDemUtility
    {
        string GetBundledDemInstallerFilePath();

        Task UninstallDemAsync();

        bool IsStandaloneDemDetected();

        Task EnsureDemConfigFilesAsync();
    }
}
