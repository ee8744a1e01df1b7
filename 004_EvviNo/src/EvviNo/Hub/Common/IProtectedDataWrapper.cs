using System.Security;

namespace EvviNo.Hub.Common
{
    /// <summary>
    /// Encryption algorithm on wrapper
    /// </summary>
    public interface IProtectedDataWrapper
    {
        /// <summary>
        /// When this is true, callers are expected not to depend on Protect and Unprotect.
        /// </summary>
        bool ProtectedDataDisabled { get; }
        /// <summary>
        /// Protects the Using data protection API
        /// </summary>
        /// <param name="userData">The user data.</param>
        /// <param name="optionalEntropy">The optional entropy.</param>
        /// <param name="isCurrentUserScope"> True if current user scope else local machinescope</param>
        [SecuritySafeCritical]
        byte[] Protect(byte[] userData, byte[] optionalEntropy = null, bool isCurrentUserScope = true);

        /// <summary>
        /// Unprotects the Using data protection API
        /// </summary>
        /// <param name="encryptedData">The encrypted data.</param>
        /// <param name="optionalEntropy">The optional entropy.</param>
        /// <param name="isCurrentUserScope"> True if current user scope else local machinescope</param>
        [SecuritySafeCritical]
        byte[] Unprotect(byte[] encryptedData, byte[] optionalEntropy = null, bool isCurrentUserScope = true);
    }
}
