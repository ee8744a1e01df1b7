namespace EvviNo.Sdk.Security.KeyDerivation
{
    /// <summary>
    ///     This interface defines a key derivation algorithm provider.
    /// </summary>
    public interface IKeyDerivationProvider
    {
        /// <summary>
        ///     This method gets the key derivation algorithm.
        /// </summary>
        /// <param name="algorithm">The key derivation algorithm.</param>
        /// <returns>The key derivation algorithm.</returns>
        IKeyDerivationAlgorithm GetKeyDerivationAlgorithm(KeyDerivationAlgorithms algorithm);

        /// <summary>
        ///     This method gets the key derivation algorithm options.
        /// </summary>
        /// <param name="algorithm">The key derivation algorithm options.</param>
        /// <returns>The key derivation algorithm options.</returns>
        IKeyDerivationOptions GetKeyDerivationAlgorithmOptions(KeyDerivationAlgorithms algorithm);
    }
}
