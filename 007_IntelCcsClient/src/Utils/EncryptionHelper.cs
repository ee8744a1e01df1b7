/*
 * Turns text into Base64 of protected UTF-8 bytes and back again. The protection runs through the
 * injected protect-data wrapper, with machine scope and a fixed entropy array. With the Windows
 * wrapper, this means any process on the same machine can read back values written there. Failures
 * are logged and then rethrown unchanged.
 */
using Intel.Ccs.Client.Abstractions;
using Intel.Ccs.Client.Wrappers;
using System;
using System.Security.Cryptography;
using System.Text;

namespace Intel.Ccs.Client.Utils
{
    internal class EncryptionHelper :
        IEncryptionHelper
    {
        private readonly IProtectDataWrapper _protectData;
        private readonly ILogger _logger;
        // Placeholder entropy; supply the deployment's own bytes.
        private readonly byte[] _additionalEntropy = new byte[5] { 0, 0, 0, 0, 0 };
        public EncryptionHelper(IProtectDataWrapper protectData, ILogger logger)
        {
            _protectData = protectData ?? throw new System.ArgumentNullException(nameof(protectData));
            _logger = logger ?? throw new System.ArgumentNullException(nameof(logger));
        }

        public string Encrypt(string value)
        {
            // Empty or whitespace text is rejected; JSON from DefaultStorage always has at least
            // one character, so stored values pass.
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new ArgumentException("Value cannot be null or whitespace.", nameof(value));
            }

            try
            {
                byte[] userData = Encoding.UTF8.GetBytes(value);

                // Unprotect must receive the same entropy and scope, or decryption fails.
                return Convert.ToBase64String(_protectData.Protect(userData, _additionalEntropy, DataProtectionScope.LocalMachine));
            }
            catch (Exception ex)
            {
                _logger.LogException("Encryption failed.", ex);
                // A bare throw keeps the original exception and its stack trace for the caller.
                throw;
            }
        }

        public string Decrypt(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new ArgumentException("Value cannot be null or whitespace.", nameof(value));
            }

            try
            {
                // Input that is not Base64 fails here with FormatException, which is logged and
                // rethrown like any protection error.
                byte[] encryptedDataBytes = Convert.FromBase64String(value);
                byte[] bs = _protectData.Unprotect(encryptedDataBytes, _additionalEntropy, DataProtectionScope.LocalMachine);
                return Encoding.UTF8.GetString(bs);
            }
            catch (Exception ex)
            {
                _logger.LogException("Decryption failed.", ex);
                throw;
            }
        }
    }
}
