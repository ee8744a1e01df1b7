namespace EvviNo.Sdk.Security.Hash
{
    /// <summary>
    /// This interface represents a Message Authentication Code (MAC) algorithm.
    /// </summary>
    public interface IHmacAlgorithm
    {
        /// <summary>
        /// This method signs the specified data with the key using a Message Authentication Code (MAC) algorithm.
        /// </summary>
        /// <param name="data">The data to sign.</param>
        /// <param name="key">The key.</param>
        /// <returns>The signed data.</returns>
        byte[] Sign(byte[] data, byte[] key);

        /// <summary>
        /// This method signs the specified data with the key using a Message Authentication Code (MAC) algorithm.
        /// </summary>
        /// <param name="data">The data to sign.</param>
        /// <param name="key">The key.</param>
        /// <returns>The signed data.</returns>
        string Sign(string data, byte[] key);

        /// <summary>
        /// This method verifies a Message Authentication Code (MAC) signature.
        /// </summary>
        /// <param name="data">The data that needs to be signed.</param>
        /// <param name="key">The secret signing key.</param>
        /// <param name="hmacSignature">The expected Message Authentication Code (MAC) signature.</param>
        /// <returns>True if the specified signature is valid, otherwise false.</returns>
        bool VerifySignature(byte[] data, byte[] key, byte[] hmacSignature);

        /// <summary>
        /// This method verifies a Message Authentication Code (MAC) signature.
        /// </summary>
        /// <param name="data">The data that needs to be signed.</param>
        /// <param name="key">The secret signing key.</param>
        /// <param name="hmacSignature">The expected Message Authentication Code (MAC) signature.</param>
        /// <returns>True if the specified signature is valid, otherwise false.</returns>
        bool VerifySignature(string data, byte[] key, string hmacSignature);
    }
}
