/*
 * Protect and Unprotect both return the given array as is; entropy and scope are not used.
 */
using System.Security.Cryptography;

namespace Intel.Ccs.Client.Wrappers
{
    internal class NonWindowsProtectData :
        IProtectDataWrapper
    {
        public byte[] Protect(byte[] bytes, byte[] entropy, DataProtectionScope scope)
        {
            return bytes;
        }

        public byte[] Unprotect(byte[] bytes, byte[] entropy, DataProtectionScope scope)
        {
            return bytes;
        }
    }
}
