/*
 * Device or user scope; Unknown is zero and the uninstall default scope.
 */
namespace LanvaRen.UEM.SyncML.Generator.Enum
{
    public enum InstallationScope
    {
        Unknown,
        Device,
        User
    }
}
