namespace EvviNo.Sdk.Security.KeyDerivation
{
    using System.Threading.Tasks;

    /// <summary>
    /// This interface represents a key derivation algorithm.
    /// </summary>
    public interface IKeyDerivationAlgorithm
    {
        /// <summary>
        /// This method derives a key asynchronously.
        /// </summary>
        /// <param name="keyMaterial">The key material.</param>
        /// <param name="options">The key derivation algorithm options.</param>
        /// <param name="keySize">The key size.</param>
        /// <returns>The derived key.</returns>
        /// <remarks>
        /// The key material and key derivation options will need to be Base64 encoded/decoded respectively.
        /// </remarks>
        Task<string> DeriveKeyAsync(string keyMaterial, uint keySize, IKeyDerivationOptions options);

        /// <summary>
        /// This method derives a key asynchronously.
        /// </summary>
        /// <param name="keyMaterial">The key material.</param>
        /// <param name="options">The key derivation algorithm options.</param>
        /// <param name="keySize">The key size.</param>
        /// <returns>The derived key.</returns>
        Task<byte[]> DeriveKeyAsync(byte[] keyMaterial, uint keySize, IKeyDerivationOptions options);
    }
}
