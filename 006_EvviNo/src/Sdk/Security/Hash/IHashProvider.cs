namespace EvviNo.Sdk.Security.Hash
{
    /// <summary>
    ///     This interface represents a hash provider.
    /// </summary>
    public interface IHashProvider
    {
        /// <summary>
        ///     This method gets the hash algorithm based on the specified algorithm type.
        /// </summary>
        /// <param name="algorithm">The hash algorithm type.</param>
        /// <returns>The hash algorithm.</returns>
        IHashAlgorithm GetHashAlgorithm(HashAlgorithms algorithm);

        /// <summary>
        ///     This method gets the Hmac algorithm based on the specified algorithm type.
        /// </summary>
        /// <param name="algorithm">The Hmac algorithm type.</param>
        /// <returns>The Hmac algorithm.</returns>
        IHmacAlgorithm GetHmacAlgorithm(HmacAlgorithms algorithm);
    }
}
