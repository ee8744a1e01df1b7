namespace Intel.Ccs.Client.Utils
{
    /// <summary>
    /// Provides the encryption/decryption functionality.
    /// </summary>
    internal interface IEncryptionHelper
    {
        /// <summary>
        /// Encrypts the specified value.
        /// </summary>
        /// <param name="value">The value to be encrypted.</param>
        /// <returns>The encrypted value.</returns>
        string Encrypt(string value);

        /// <summary>
        /// Decrypts the specified value.
        /// </summary>
        /// <param name="value">The value to be decrypted.</param>
        /// <returns>The decrypted value.</returns>
        string Decrypt(string value);
    }
}
