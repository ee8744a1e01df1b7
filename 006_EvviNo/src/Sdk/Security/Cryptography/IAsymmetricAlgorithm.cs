namespace EvviNo.Sdk.Security.Cryptography
{
    /// <summary>
    /// This interface represents an asymmetric algorithm.
    /// </summary>
    public interface IAsymmetricAlgorithm
    {
        /// <summary>
        /// This method decrypts the specified data with the private key.
        /// </summary>
        /// <param name="data">The data to decrypt.</param>
        /// <param name="keyPair">The private key.</param>
        /// <returns>The decrypted data.</returns>
        byte[] Decrypt(byte[] data, byte[] keyPair);

        /// <summary>
        /// This method decrypts the specified data with the private key.
        /// </summary>
        /// <param name="data">The data to decrypt.</param>
        /// <param name="keyPair">The private key.</param>
        /// <returns>The decrypted data.</returns>
        string Decrypt(string data, byte[] keyPair);

        /// <summary>
        /// This method encrypts the specified data with the public key.
        /// </summary>
        /// <param name="data">The data to encrypt.</param>
        /// <param name="publicKey">The public key.</param>
        /// <returns>The encrypted data.</returns>
        byte[] Encrypt(byte[] data, byte[] publicKey);

        /// <summary>
        /// This method encrypts the specified data with the public key.
        /// </summary>
        /// <param name="data">The data to encrypt.</param>
        /// <param name="publicKey">The public key.</param>
        /// <returns>The encrypted data.</returns>
        string Encrypt(string data, byte[] publicKey);

        /// <summary>
        /// This method signs the specified data with the keypair.
        /// </summary>
        /// <param name="data">The data to sign.</param>
        /// <param name="key">The keypair to sign the data with.</param>
        /// <returns>The signature.</returns>
        byte[] Sign(byte[] data, byte[] key);

        /// <summary>
        /// This method signs the specified data with the keypair.
        /// </summary>
        /// <param name="data">The data to sign.</param>
        /// <param name="key">The keypair to sign the data with.</param>
        /// <returns>The signature.</returns>
        string Sign(string data, byte[] key);

        /// <summary>
        /// This method verifies the specified data and signature against the keypair.
        /// </summary>
        /// <param name="data">The data to verify.</param>
        /// <param name="key">The keypair.</param>
        /// <param name="signature">The signature.</param>
        /// <returns>True if the data and signature are verified, otherwise false.</returns>
        bool VerifySignature(byte[] data, byte[] key, byte[] signature);

        /// <summary>
        /// This method verifies the specified data and signature against the keypair.
        /// </summary>
        /// <param name="data">The data to verify.</param>
        /// <param name="key">The keypair.</param>
        /// <param name="signature">The signature.</param>
        /// <returns>True if the data and signature are verified, otherwise false.</returns>
        bool VerifySignature(string data, byte[] key, string signature);
    }
}
