/*
 * A single install step that creates the registry key for the OS-rebooted check.
 */
namespace VELVEREN.Win32.Utilities.Helper
{
    public interface IInstallHelper
    {
        void CreateRegistryKeyForOSRebootedCheck();
    }
}
