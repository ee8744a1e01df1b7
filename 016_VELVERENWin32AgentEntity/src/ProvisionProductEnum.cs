/*
 * Provisioning actions numbered 1 to 16 with no 0, so an unset value names no member.
 */
namespace VELVEREN.Win32.Agent.Entity
{
    public enum ProvisionProductEnum
    { 
        InstallManagedApplication = 1,
        UninstallManagedApplication = 2,
        /// <summary>
        /// InstallProfile is 3, also reached as InstallDeviceProfile.
        /// </summary>
        InstallProfile = 3,
        UninstallProfile = 4,
        InstallProduct = 5,
        UninstallProduct = 6,
        Reboot = 7,
        /// <summary>
        /// InstallUserProfile, 8, is its own value, apart from InstallProfile.
        /// </summary>
        InstallUserProfile = 8,
        AppManager = 9,
        FileDownload = 10,
        FilesAndActions = 11,
        InstallFileDirectory = 12,
        InstallJobFile = 13,
        UninstallFileDirectory = 14,
        FileAction = 15,
        FileActionRevert = 16,
        // Names the callers use for the members above.
        InstallDeviceProfile = InstallProfile,
    }
}
