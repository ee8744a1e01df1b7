namespace VELVEREN.Win32.Unified.Hmac
{
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;
    using Microsoft.Extensions.Logging;
    using EvviNo.Hub.Win32Agent.Common.Util;

    public class CommandDecrypter : ICommandDecrypter
    {
        private readonly ILogger<CommandDecrypter> logger;

        public CommandDecrypter(ILogger<CommandDecrypter> logger)
        {
            Enforce.NotNull(logger, nameof(logger));

            this.logger = logger;
        }

        /// <summary>
        /// Gets the decrypted command.
        /// </summary>
        /// <param name="encryptedCommand">The encrypted command.</param>
        /// <param name="hmacKey">The HMAC key.</param>
        /// <returns>return decrypted command</returns>
        public string GetDecryptedCommand(string encryptedCommand, string hmacKey)
        {
            if (string.IsNullOrWhiteSpace(encryptedCommand))
            {
                this.logger.LogError("Invalid Parameters");
                return string.Empty;
            }

            var components = encryptedCommand.Split(':');
            var iv = components.Length > 0 ? components[0] : string.Empty;
            var data = components.Length > 1 ? components[1] : string.Empty;

            // careful with String shortening
            if (string.IsNullOrWhiteSpace(hmacKey) || hmacKey.Length < 32 || string.IsNullOrWhiteSpace(iv) || string.IsNullOrWhiteSpace(data))
            {
                this.logger.LogError("Invalid Parameters");
                return string.Empty;
            }

            var decodedIv = Convert.FromBase64String(iv);
            var encryptionKey = Encoding.UTF8.GetBytes(hmacKey.Substring(0, 32));
            var decodedData = Convert.FromBase64String(data);

            return this.DecryptWithKeyIv(decodedData, decodedIv, encryptionKey);
        }

        /// <summary>
        /// Decrypts the encrypted message using key and iv specified.
        /// </summary>
        /// <param name="cipherText">The cipher text.</param>
        /// <param name="initVector">The initialization Vector of the AES algorithm.</param>
        /// <param name="encryptionKey">The encryptionKey.</param>
        /// <returns>
        /// return the decrypted string from the encrypted string
        /// </returns>
        private string DecryptWithKeyIv(byte[] cipherText, byte[] initVector, byte[] encryptionKey)
        {
            // Check arguments
            if (cipherText == null || cipherText.Length == 0)
            {
                this.logger.LogError("Argument Null Cipher Text");
                return string.Empty;
            }

            if (encryptionKey == null || encryptionKey.Length == 0)
            {
                this.logger.LogError("Argument Null encryption Key");
                return string.Empty;
            }

            if (initVector == null || initVector.Length == 0)
            {
                this.logger.LogError("Argument Null Initialization Vector");
                return string.Empty;
            }

            // Declare the string used to hold the decrypted text.
            string decryptedMessage;
#pragma warning disable CA5401 // Disable warnings for CBC mod usage as in server side
            // Create an Aes object with the specified key and IV.
            using (var aes = Aes.Create())
            {
                aes.Mode = CipherMode.CBC;

                // Create a decrytor to perform the stream transform.
                using (var decryptor = aes.CreateDecryptor(encryptionKey, initVector))
                {
                    // Create the streams used for decryption.
                    using (var msDecrypt = new MemoryStream(cipherText))
                    {
                        using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                        {
                            using (var srDecrypt = new StreamReader(csDecrypt))
                            {
                                // Read the decrypted bytes from the decrypting stream
                                // and place them in a string.
                                decryptedMessage = srDecrypt.ReadToEnd();
                            }
                        }
                    }
                }
            }
#pragma warning restore CA5401
            return decryptedMessage;
        }
    }
}
