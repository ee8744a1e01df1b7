namespace EvviNo.Hub.SfdAgent.Security
{
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;
    using System.Linq;
    using EvviNo.Hub.SfdAgent.Common;
    using EvviNo.Hub.SfdAgent.Diagnostics;

    /// <summary>
    /// Utilities for hashing.
    /// </summary>
    public static class Crypto
    {
        /// <summary>
        /// Gets the SHA-1 hash of the version combined with the ID.
        /// </summary>
        /// <param name="dmId">The ID combined with the version.</param>
        /// <param name="version">The version.</param>
        /// <param name="lowerCase">Whether or not to use lower case for the hash.</param>
        /// <param name="hash">The resultant hash.</param>
        /// <returns>Whether or not the hash succeeded.</returns>
        public static bool GetVersionSHA1Hash(Guid dmId, string version, bool lowerCase, out byte[] hash)
        {
            try
            {
                var unicode = Encoding.UTF8;
                var input = lowerCase ? (version + dmId.AsString(false)).ToLower() : (version + dmId.AsString(false)).ToUpper();
                var dataBytes = unicode.GetBytes(input ?? "");
                hash = CryptoService.ComputeHash(HashAlgorithmName.SHA1.Name, dataBytes);
                return true;
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error(ex);
                hash = null;
                return false;
            }
        }

        /// <summary>
        /// Gets the SHA-256 hash of the file.
        /// </summary>
        /// <param name="path">The path to the file.</param>
        /// <param name="hash">The resultant hash.</param>
        /// <returns>Whether or not the hash operation succeeded.</returns>
        public static bool GetFileSHA256Hash(string path, out byte[] hash)
        {
            if (!File.Exists(path))
            {
                Logger.TraceSource.Error($"FileNotFound: {path}");
                hash = null;
                return false;
            }

            try
            {
                using (Stream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    using (var provider = SHA256.Create())
                    {
                        hash = provider.ComputeHash(stream);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error(ex);
                hash = null;
                return false;
            }
        }

        /// <summary>
        /// Gets the SHA-256 hash of the file and checks to see if it matches the expected hash.
        /// </summary>
        /// <param name="path">The path to the file.</param>
        /// <param name="hash">The hash value to check for file integrity.</param>
        /// <returns>Whether or not the file hash matches our expected hash.</returns>
        public static bool VerifyFileSHA256(string path, byte[] hash)
        {
            if (hash == null)
            {
                Logger.TraceSource.Error("Argument hash cannot be null!");
                return false;
            }

            if (!GetFileSHA256Hash(path, out var fileHash))
            {
                Logger.TraceSource.Error($"Compute SHA256 failed. File: {path}");
                return false;
            }

            return fileHash.AsSpan().SequenceEqual(hash.AsSpan());
        }
    }
}
