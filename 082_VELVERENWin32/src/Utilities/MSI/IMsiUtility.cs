/*
 * Reads a product version from an MSI file path, or by upgrade code through a Try pattern.
 */
using Core.Model;

namespace VELVEREN.Win32.Utilities.MSI
{
    public interface IMsiUtility
    {
        string GetMsiProductVersion(string filePath);

        bool TryGetInstalledProductVersionByUpgradeCode(string upgradeCode, out string productVersion);
    }
}
