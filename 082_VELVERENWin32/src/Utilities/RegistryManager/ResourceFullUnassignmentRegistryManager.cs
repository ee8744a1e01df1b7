using Microsoft.Win32;

namespace VELVEREN.Win32.Utilities.RegistryManager
{
    /// <summary>
    /// Marks, per user, resources that were fully unassigned (HKCU\SOFTWARE\LanvaRen\ResourceUnassigned).
    /// </summary>
    public class ResourceFullUnassignmentRegistryManager : IResourceFullUnassignmentRegistryManager
    {
        private const string UnassignedKey = @"SOFTWARE\LanvaRen\ResourceUnassigned";

        public void SetResourceUnassignedRegistryKeyForUser(string resourceKey)
        {
            using var key = Registry.CurrentUser.CreateSubKey(UnassignedKey);
            key?.SetValue(resourceKey, 1, RegistryValueKind.DWord);
        }

        public void DeleteResourceUnassignedRegistryKeyForUser(string resourceKey)
        {
            using var key = Registry.CurrentUser.OpenSubKey(UnassignedKey, true);
            key?.DeleteValue(resourceKey, false);
        }

        public bool GetResourceUnassignedRegistryKeyForUser(string resourceKey)
        {
            using var key = Registry.CurrentUser.OpenSubKey(UnassignedKey);
            return key?.GetValue(resourceKey) is int value && value == 1;
        }
    }
}
