namespace VELVEREN.Win32.Agent.Entity
{
    public enum ProvisionProductEnum
    { 
        InstallManagedApplication = 1,
        UninstallManagedApplication = 2,
        InstallProfile = 3,
        UninstallProfile = 4,
        InstallProduct = 5,
        UninstallProduct = 6,
        Reboot = 7
    }
}
