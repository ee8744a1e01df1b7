/*
 * Registry roots in short and full forms; with no Unknown member, an unset value means HKCR.
 */
namespace LanvaRen.UEM.SyncML.Generator.Enum
{
    public enum RegistryRootKey
    {
        HKCR,
        HKCU,
        HKLM,
        HKU,
        HKCC,
        HKPD,
        HKEY_USERS,
        HKEY_CURRENT_USER,
        HKEY_LOCAL_MACHINE,
        HKEY_CURRENT_CONFIG,
        HKEY_CLASSES_ROOT
    }
}
