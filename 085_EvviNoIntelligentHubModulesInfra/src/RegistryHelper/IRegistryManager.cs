/*
 * Puts Microsoft.Win32 registry access behind an interface. Callers open a base key, then pass
 * that RegistryKey, or one of its subkeys, into the subkey and value methods. GetValue takes a
 * typed default, which is default(T) when omitted.
 */
using Microsoft.Win32;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.RegistryHelper
{
    public interface IRegistryManager
    {
        RegistryKey OpenBaseKey();
        RegistryKey OpenSubKey(RegistryKey key, string name);
        RegistryKey CreateSubKey(RegistryKey key, string subkey);

        RegistryKey CreateSubKey(RegistryKey key, string subkey, bool writable);

        bool HasValue(RegistryKey key, string name);
        void SetValue(RegistryKey key, string name, object value);

        void SetValue(RegistryKey key, string name, object value, RegistryValueKind valueKind);

        T GetValue<T>(RegistryKey key, string name, T defaultValue = default);
        void DeleteValue(RegistryKey key, string name);
    }
}
