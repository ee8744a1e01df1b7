using EvviNo.Sdk.Security.Cryptography;

namespace EvviNo.Sdk.Security.Cryptography
{
    /// <summary>
    /// This interface represents a cryptographic provider.
    /// </summary>
    public interface ICryptographicProvider
    {
        /// <summary>
        /// This method gets an asymmetric encryption algorithm based on the specified algorithm type.
        /// </summary>
        /// <param name="algorithm">The asymmetric encryption algorithm type.</param>
        /// <returns>The asymmetric encryption algorithm.</returns>
        IAsymmetricAlgorithm GetAsymmetricAlgorithm(AsymmetricAlgorithms algorithm);

        /// <summary>
        /// This method gets a symmetric encryption algorithm based on the specified algorithm type.
        /// </summary>
        /// <param name="algorithm">The symmetric encryption algorithm type.</param>
        /// <returns>The symmetric encryption algorithm.</returns>
        ISymmetricAlgorithm GetSymmetricAlgorithm(SymmetricAlgorithms algorithm);
    }
}
