using System.Security.Cryptography;

namespace EvviNo.Hub.HubApi.Common
{
    /// <summary>
    /// <see cref="IProtectedDataWrapper"/> over <see cref="ProtectedData"/>.
    /// </summary>
    public class ProtectedDataWrapper : IProtectedDataWrapper
    {
        public byte[] Protect(byte[] userData, byte[] optionalEntropy = null, bool isCurrentUserScope = true)
            => ProtectedData.Protect(userData, optionalEntropy, isCurrentUserScope ? DataProtectionScope.CurrentUser : DataProtectionScope.LocalMachine);

        public byte[] Unprotect(byte[] encryptedData, byte[] optionalEntropy = null, bool isCurrentUserScope = true)
            => ProtectedData.Unprotect(encryptedData, optionalEntropy, isCurrentUserScope ? DataProtectionScope.CurrentUser : DataProtectionScope.LocalMachine);
    }
}
