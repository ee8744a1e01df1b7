/*
 * Forwards to the Windows Data Protection API through ProtectedData, which throws
 * PlatformNotSupportedException on other systems; NonWindowsProtectData covers those.
 */
using System.Security.Cryptography;

namespace Intel.Ccs.Client.Wrappers
{
    internal class WindowsProtectData :
        IProtectDataWrapper
    {
        public byte[] Protect(byte[] bytes, byte[] entropy, DataProtectionScope scope)
        {
            return ProtectedData.Protect(bytes, entropy, scope);
        }

        public byte[] Unprotect(byte[] bytes, byte[] entropy, DataProtectionScope scope)
        {
            return ProtectedData.Unprotect(bytes, entropy, scope);
        }
    }
}
