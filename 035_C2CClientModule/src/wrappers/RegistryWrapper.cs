/*
 * Writes and probes the FWCIRAWorkaround DWORD under a path in HKEY_LOCAL_MACHINE. SubKeyExist is
 * true only when both the key and that value exist, so a key without the value sends the caller to
 * CreateSubKey, which opens an existing key for writing. CreateSubKey always returns true and lets
 * exceptions propagate. OpenSubKey returns false when the key is missing.
 */
using C2CClientModule.Interfaces;
using Microsoft.Win32;

namespace C2CClientModule.wrappers
{
    internal class RegistryWrapper : IRegistryWrapper
    {
        public bool CreateSubKey(string registryPath, int keyValue)
        {
            var subKey = Registry.LocalMachine.CreateSubKey(registryPath, true);
            subKey.SetValue("FWCIRAWorkaround", keyValue, RegistryValueKind.DWord);
            subKey.Close();

            return true;
        }
        public bool OpenSubKey(string registryPath, int keyValue)
        {
             var subKey = Registry.LocalMachine.OpenSubKey(registryPath, true);
            if (subKey == null)
            {
                return false;
            }
            subKey.SetValue("FWCIRAWorkaround", keyValue, RegistryValueKind.DWord);
            subKey.Close();
            return true;
        }
        
        public bool SubKeyExist(string registryPath)
        {
            var subKey = Registry.LocalMachine.OpenSubKey(registryPath);

            if (subKey?.GetValue("FWCIRAWorkaround") != null)
            {
                subKey.Close();
                return true;
            }
            else
            {
                subKey?.Close();
                return false;
            }
        }
    }
}
