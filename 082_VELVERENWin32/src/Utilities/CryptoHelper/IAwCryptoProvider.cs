/*
 * Declares hash computation over either a string or a raw byte buffer.
 */
using System.Security;

namespace VELVEREN.Win32.Utilities.CryptoHelper
{
    public interface IAwCryptoProvider
    {
        byte[] ComputeHash(string plainText);

        byte[] ComputeHash(byte[] buffer);
    }
}
