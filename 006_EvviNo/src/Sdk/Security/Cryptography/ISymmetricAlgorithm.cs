namespace EvviNo.Sdk.Security.Cryptography
{
    using System.Threading.Tasks;

    /// <summary>
    /// This interface represents a symmetric algorithm.
    /// </summary>
    public interface ISymmetricAlgorithm
    {
        /// <summary>
        /// Gets or sets the encryption key.
        /// </summary>
        byte[] Key { get; set; }

        /// <summary>
        /// This method decrypts the specified data with the key.
        /// </summary>
        /// <param name="data">The data to decrypt.</param>
        /// <param name="iv">The optional initialization vector.</param>
        /// <returns>The decrypted data.</returns>
        string Decrypt(string data, byte[] iv = null);

        /// <summary>
        /// This method decrypts the specified data with the key.
        /// </summary>
        /// <param name="data">The data to decrypt.</param>
        /// <param name="iv">The optional initialization vector.</param>
        /// <returns>The decrypted data.</returns>
        byte[] Decrypt(byte[] data, byte[] iv = null);

        /// <summary>
        /// This method decrypts the specified data with the key asynchronously.
        /// </summary>
        /// <param name="data">The data to decrypt.</param>
        /// <param name="iv">The optional initialization vector.</param>
        /// <returns>The decrypted data.</returns>
        Task<string> DecryptAsync(string data, byte[] iv = null);

        /// <summary>
        /// This method decrypts the specified data with the key asynchronously.
        /// </summary>
        /// <param name="data">The data to decrypt.</param>
        /// <param name="iv">The optional initialization vector.</param>
        /// <returns>The decrypted data.</returns>
        Task<byte[]> DecryptAsync(byte[] data, byte[] iv = null);

        /// <summary>
        /// This method encrypts the specified data with the key.
        /// </summary>
        /// <param name="data">The data to encrypt.</param>
        /// <param name="iv">The optional initialization vector.</param>
        /// <returns>The encrypted data.</returns>
        string Encrypt(string data, byte[] iv = null);

        /// <summary>
        /// This method encrypts the specified data with the key.
        /// </summary>
        /// <param name="data">The data to encrypt.</param>
        /// <param name="iv">The optional initialization vector.</param>
        /// <returns>The encrypted data.</returns>
        byte[] Encrypt(byte[] data, byte[] iv = null);

        /// <summary>
        /// This method encrypts the specified data with the key asynchronously.
        /// </summary>
        /// <param name="data">The data to encrypt.</param>
        /// <param name="iv">The optional initialization vector.</param>
        /// <returns>The encrypted data.</returns>
        Task<string> EncryptAsync(string data, byte[] iv = null);

        /// <summary>
        /// This method encrypts the specified data with the key asynchronously.
        /// </summary>
        /// <param name="data">The data to encrypt.</param>
        /// <param name="iv">The optional initialization vector.</param>
        /// <returns>The encrypted data.</returns>
        Task<byte[]> EncryptAsync(byte[] data, byte[] iv = null);
    }
}
