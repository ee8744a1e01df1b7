using Microsoft.Win32;

namespace VELVEREN.Win32.Utilities.RegistryManager
{
    /// <summary>
    /// To delete registry key to ensure that after un assigned reboot assisstant doesn't open
    /// </summary>
    public interface IResourceFullUnassignmentRegistryManager
    {
        /// <summary>
        /// To delete registry key to ensure that after un assigned reboot assisstant doesn't open
        /// </summary>
        void SetResourceUnassignedRegistryKeyForUser(string resourceKey);

        /// <summary>
        /// Deletes the SID_ResourceUnassigned registry key
        /// </summary>
        void DeleteResourceUnassignedRegistryKeyForUser(string resourceKey);

        /// <summary>
        /// To Delete registry key to ensure that after un assigned reboot assistant doesn't open
        /// </summary>
        bool GetResourceUnassignedRegistryKeyForUser(string resourceKey);
    }
}
