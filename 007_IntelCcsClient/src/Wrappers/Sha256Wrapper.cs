/*
 * Hashes text as UTF-8 with SHA-256 into 64 uppercase hex characters; StorageFactory uses the
 * result as a folder name.
 */
using System;
using System.Security.Cryptography;

namespace Intel.Ccs.Client.Wrappers
{
    /// <inheritdoc/>
    internal class Sha256Wrapper :
        ISha256Wrapper
    {
        private readonly SHA256 _sha256;
        public Sha256Wrapper()
        {
            _sha256 = SHA256.Create();
        }

        /// <inheritdoc/>
        public string HashString(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new ArgumentException("Value cannot be null or whitespace.", nameof(value));
            }

            // BitConverter gives the form "AB-12-…"; removing the dashes leaves only hex digits.
            return BitConverter.ToString(_sha256.ComputeHash(System.Text.Encoding.UTF8.GetBytes(value))).Replace("-", "");
        }
    }
}
