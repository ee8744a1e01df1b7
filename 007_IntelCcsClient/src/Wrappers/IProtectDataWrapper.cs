using System.Security.Cryptography;

namespace Intel.Ccs.Client.Wrappers
{
    internal interface IProtectDataWrapper
    {
        byte[] Protect(byte[] bytes, byte[] entropy, DataProtectionScope scope);

        byte[] Unprotect(byte[] bytes, byte[] entropy, DataProtectionScope scope);
    }
}
