/*
 * Encrypts and decrypts byte arrays with the Windows Data Protection API, choosing on each call
 * between the current user's key and the machine key. ProtectedDataDisabled is fixed to false on
 * this platform. Data must be decrypted with the same scope and the same optionalEntropy used to
 * encrypt it; otherwise Unprotect throws CryptographicException.
 */
using System.Security.Cryptography;
using EvviNo.Hub.Common;

namespace VELVEREN.Win32.Utilities.Wrapper.Implementation
{
    /// <summary>
    /// Implementation for the Windows Data protection API.
    /// </summary>
    public class ProtectedDataWrapper : IProtectedDataWrapper
    {
        /// <summary>
        /// Gets a value indicating whether protected data is disabled. For windows platform is false. 
        /// </summary>
        public bool ProtectedDataDisabled => false;

        /// <summary>
        /// Encrypts data with the DPAPI.
        /// </summary>
        /// <param name="userData">The data which needs the be encrypted.</param>
        /// <param name="optionalEntropy">The optional entropy.</param>
        /// <param name="isCurrentUserScope">The indicator wether the scope should be current user or machine.</param>
        /// <returns>The encrypted data.</returns>
        [System.Security.SecuritySafeCritical]
        public byte[] Protect(byte[] userData, byte[] optionalEntropy = null, bool isCurrentUserScope = true)
        {
            // The default true gives CurrentUser, so only the same Windows user can decrypt; false
            // gives LocalMachine, which any user on this computer can decrypt.
            var scope = isCurrentUserScope ? DataProtectionScope.CurrentUser : DataProtectionScope.LocalMachine;
            return ProtectedData.Protect(userData, optionalEntropy, scope);
        }

        /// <summary>
        /// Decrypts data with the DPAPI.
        /// </summary>
        /// <param name="encryptedData">The encrypted data.</param>
        /// <param name="optionalEntropy">The optional entropy.</param>
        /// <param name="isCurrentUserScope">The indicator wether the scope should be current user or machine.</param>
        /// <returns>The decrypted data.</returns>
        [System.Security.SecuritySafeCritical]
        public byte[] Unprotect(byte[] encryptedData, byte[] optionalEntropy = null, bool isCurrentUserScope = true)
        {
            // Must match the scope and entropy that were given to Protect.
            var scope = isCurrentUserScope ? DataProtectionScope.CurrentUser : DataProtectionScope.LocalMachine;
            return ProtectedData.Unprotect(encryptedData, optionalEntropy, scope);
        }
    }
}
