/*
 * Decrypts an encrypted command payload with AES in CBC mode. GetCommandXml splits the text into
 * an IV and a ciphertext, decodes both from Base64, and passes them with the first 32 characters
 * of the key to DecryptWithKeyIv, which returns the decrypted text.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace VELVEREN.Win32.Utilities.Platforms.Windows.CommandExecutionHelper
{
    public class CommandManager : ICommandManager
    {
        public CommandManager()
        {
        }

        public string GetCommandXml(string encryptedString, string encryptionKey)
        {
            // Only the first two colon-separated parts are used: for "A:B:C" the IV is "A", the
            // ciphertext is "B", and "C" is ignored. Without a colon the ciphertext is empty and
            // the check below throws.
            var encryptedParts = encryptedString.Split(':');

            string iv = encryptedParts.Length != 0 ? encryptedParts[0] : string.Empty;
            string encryptValue = encryptedParts.Length > 1 ? encryptedParts[1] : string.Empty;

            // Keys shorter than 32 characters are rejected because exactly 32 characters are taken
            // below. For an ASCII key those 32 characters make 32 bytes, an AES-256 key.
            if (encryptionKey.Length < 32 || String.IsNullOrWhiteSpace(encryptionKey) || String.IsNullOrWhiteSpace(iv) || String.IsNullOrWhiteSpace(encryptValue))
            {
                throw new InvalidDataException("Invalid Parameters passed");
            }

            // Invalid Base64 in either part throws FormatException to the caller.
            byte[] encryptionIv = Convert.FromBase64String(iv);
            byte[] encryptBytes = Convert.FromBase64String(encryptValue);
            return DecryptWithKeyIv(encryptBytes, encryptionIv, Encoding.UTF8.GetBytes(encryptionKey.Substring(0, 32)));
        }

        /// <summary>
        /// Empty or null inputs are rejected up front. Padding stays at the Aes default, PKCS7, so
        /// a wrong key or IV usually shows up as a CryptographicException while the text is read.
        /// </summary>
        public string DecryptWithKeyIv(byte[] cipherText, byte[] initVector, byte[] encryptionKey)
        {
            if (cipherText == null || cipherText.Length == 0)
                throw new ArgumentNullException("cipherText");
            if (encryptionKey == null || encryptionKey.Length == 0)
                throw new ArgumentNullException("encryptionKey");
            if (initVector == null || initVector.Length == 0)
                throw new ArgumentNullException("initVector");

            using (Aes aesAlg = Aes.Create())
            {
                //Default specification uses CBC
                aesAlg.Mode = CipherMode.CBC;
                //PKCS7
                using (ICryptoTransform decryptor = aesAlg.CreateDecryptor(encryptionKey, initVector))
                {

                    using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                    {
                        using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                        {
                            using (var srDecrypt = new StreamReader(csDecrypt))
                            {
                                // StreamReader decodes the plaintext as UTF-8 unless a byte order
                                // mark selects another encoding.
                                return srDecrypt.ReadToEnd();

                            }
                        }
                    }
                }
            }
        }
    }
}
