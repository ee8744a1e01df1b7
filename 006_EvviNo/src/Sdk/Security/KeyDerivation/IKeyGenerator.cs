namespace EvviNo.Sdk.Security.KeyDerivation
{
    /// <summary>
    ///     This interface represents a key generator.
    /// </summary>
    public interface IKeyGenerator
    {
        /// <summary>
        /// This method generates a random key using a cryptographically strong random number generator.
        /// </summary>
        /// <param name="length">The length of the random key in bytes.</param>
        /// <returns>The random key.</returns>
        byte[] GenerateRandomKey(uint length);
    }
}
