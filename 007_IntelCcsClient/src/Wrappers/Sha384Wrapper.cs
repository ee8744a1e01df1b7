/*
 * Returns the SHA-384 digest of a byte array as Base64, which is 64 characters for the 48-byte
 * hash.
 */
using System;
using System.Security.Cryptography;

namespace Intel.Ccs.Client.Wrappers
{
    /// <inheritdoc/>
    internal class Sha384Wrapper :
        ISha384Wrapper
    {
        private readonly SHA384 _sha384;
        public Sha384Wrapper()
        {
            _sha384 = SHA384.Create();
        }

        /// <inheritdoc/>
        public string ComputeHash(byte[] bytes)
        {
            return Convert.ToBase64String(_sha384.ComputeHash(bytes));
        }
    }
}
