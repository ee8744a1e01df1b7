using System;
using System.Security.Cryptography;

namespace VELVEREN.Win32.Utilities.GenericHelper
{
    /// <summary>
    /// Holds one nonce at a time. A nonce is a random string of letters and digits (it travels on
    /// command lines and in URLs) that verifies until its timeout passes or a new one replaces it.
    /// </summary>
    public class NonceHelper : INonceHelper
    {
        private const int NonceLength = 24;

        private const string Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        private readonly object sync = new object();

        private string nonce;

        private DateTime expiresUtc;

        public void Reset()
        {
            lock (sync)
            {
                nonce = null;
                expiresUtc = DateTime.MinValue;
            }
        }

        /// <summary>
        /// Makes a new nonce, valid for <paramref name="timeout"/> milliseconds.
        /// </summary>
        public string GenerateNonce(int timeout = 60000)
        {
            var bytes = new byte[NonceLength];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }

            var chars = new char[NonceLength];
            for (var i = 0; i < NonceLength; i++)
            {
                chars[i] = Alphabet[bytes[i] % Alphabet.Length];
            }

            lock (sync)
            {
                nonce = new string(chars);
                expiresUtc = DateTime.UtcNow.AddMilliseconds(timeout);
                return nonce;
            }
        }

        /// <summary>
        /// True when <paramref name="nonce"/> is the current nonce and it has not expired; null never verifies.
        /// </summary>
        public bool VerifyNonce(string nonce)
        {
            lock (sync)
            {
                return nonce != null && string.Equals(this.nonce, nonce, StringComparison.Ordinal) && DateTime.UtcNow <= expiresUtc;
            }
        }
    }
}
