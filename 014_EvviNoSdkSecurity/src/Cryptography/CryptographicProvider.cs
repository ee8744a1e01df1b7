using Microsoft.Extensions.Logging;
using System;
using EvviNo.Hub.Sdk.Validation;

namespace EvviNo.Sdk.Security.Cryptography
{
    /// <summary>
    /// Provide implementation for a common cryptography algorithms.
    /// </summary>
    public class CryptographicProvider : ICryptographicProvider
    {
        /// <summary>
        /// This logger is handed to every algorithm object created here, so the provider and its
        /// algorithms log to the same place.
        /// </summary>
        private ILogger Logger { get; }

        /// <summary>
        /// Initialize a new instance of <see cref="CryptographicProvider"/> class.
        /// </summary>
        /// <param name="logger">Instance of <see cref="ILogger"/> to log output messages for all activity done by this instance of provider class.</param>
        public CryptographicProvider(ILogger logger)
        {
            // The logger is checked first, because the rejection paths below log before they
            // throw.
            Validator.ValidateObject(logger, nameof(logger));
            Logger = logger;
        }

        /// <summary>
        /// Get a new instance of cyptographic asymmetric algorithm <see cref="IAsymmetricAlgorithm"/> that can be used for encryption.
        /// </summary>
        /// <param name="algorithm">Indicates the cryptographic algorithm to use in the <see cref="IAsymmetricAlgorithm"/> implementation</param>
        /// <returns>Creates and returns a new instance of <see cref="IAsymmetricAlgorithm"/> based on <see cref="AsymmetricAlgorithms"/> specified.</returns>
        /// <exception cref="ArgumentException"><paramref name="algorithm"/> value is not supported.</exception>
        public IAsymmetricAlgorithm GetAsymmetricAlgorithm(AsymmetricAlgorithms algorithm)
        {
            // Enum.IsDefined rejects integers cast to the enum type that are not declared members.
            // Such values are logged as errors and thrown as ArgumentException.
            if (!Enum.IsDefined(typeof(AsymmetricAlgorithms), algorithm))
            {
                var e = new ArgumentException("Unsupported cryptographic algorithm.");
                Logger.LogError(e, "Exception");
                throw e;
            }

            // Each call creates a new asymmetric algorithm object; no instance is shared between
            // callers.
            return new AsymmetricAlgorithm(algorithm, Logger);
        }

        /// <summary>
        /// Get a new instance of cyptographic symmetric algorithm <see cref="ISymmetricAlgorithm"/> that can be used for encryption.
        /// </summary>
        /// <param name="algorithm">Indicates the cryptographic algorithm to use in the <see cref="ISymmetricAlgorithm"/> implementation</param>
        /// <returns>Creates and returns a new instance of <see cref="ISymmetricAlgorithm"/> based on <see cref="SymmetricAlgorithms"/> specified.</returns>
        /// <exception cref="ArgumentException"><paramref name="algorithm"/> value is not supported.</exception>
        public ISymmetricAlgorithm GetSymmetricAlgorithm(SymmetricAlgorithms algorithm)
        {
            // Undeclared symmetric values are rejected the same way as asymmetric ones, before any
            // algorithm object is built.
            if (!Enum.IsDefined(typeof(SymmetricAlgorithms), algorithm))
            {
                var e = new ArgumentException("Unsupported cryptographic algorithm.");
                Logger.LogError(e, "Exception");
                throw e;
            }

            // Each call creates a new symmetric algorithm object with this provider's logger.
            return new SymmetricAlgorithm(algorithm, Logger);
        }
    }
}
