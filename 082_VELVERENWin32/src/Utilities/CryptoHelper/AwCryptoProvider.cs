using System.Security.Cryptography;
using System.Text;

namespace VELVEREN.Win32.Utilities.CryptoHelper
{
    /// <summary>
    /// SHA-256 hashes; text is hashed as its UTF-8 bytes.
    /// </summary>
    public class AwCryptoProvider : IAwCryptoProvider
    {
        public byte[] ComputeHash(string plainText) => ComputeHash(Encoding.UTF8.GetBytes(plainText));

        public byte[] ComputeHash(byte[] buffer)
        {
            using (var sha256 = SHA256.Create())
            {
                return sha256.ComputeHash(buffer);
            }
        }
    }
}
