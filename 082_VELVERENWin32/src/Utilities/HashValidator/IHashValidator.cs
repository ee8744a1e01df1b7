/*
 * Checks a file or a byte array against an expected hash string and generates hashes, each call
 * taking a Core.Model HashAlgorithm.
 */
using Core.Model;

namespace VELVEREN.Win32.Utilities.HashValidator
{
    public interface IHashValidator
    {
        bool Validate(string fileName, HashAlgorithm hashType, string hash);
        bool ValidateBytes(byte[] hashContent, HashAlgorithm hashAlgorithmType, string hash);
        string GenerateHash(HashAlgorithm hashAlgorithmType, byte[] content);
    }
}
