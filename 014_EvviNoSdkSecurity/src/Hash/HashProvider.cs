using Microsoft.Extensions.Logging;
using System;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.Sdk.Security.Cryptography;
using EvviNo.Sdk.Security.Hash;

namespace EvviNo.Sdk.Security.Hash
{
    /// <summary>
    /// Provides secure hashing methods.
    /// </summary>
    public class HashProvider : IHashProvider
    {
        /// <summary>
        /// Initialize a new instance of <see cref="HashProvider"/> class.
        /// </summary>
        /// <param name="logger">Instance of <see cref="ILogger"/> to log output messages for all activity done by this instance of provider class.</param>
        public HashProvider(ILogger logger)
        {
            // The logger is checked before it is stored, so every later failure path in this
            // provider has a logger to write to.
            Validator.ValidateObject(logger, nameof(logger));
            Logger = logger;
        }

        /// <summary>
        /// The same logger is passed into every algorithm object this provider creates, so their
        /// failures land in the same log.
        /// </summary>
        private ILogger Logger { get; }

        /// <summary>
        /// Get an algorithm for hashing data.
        /// </summary>
        /// <param name="algorithm">Specifies the algorithm to use to compute a hash.</param>
        /// <returns>New <see cref="IHashAlgorithm"/>.</returns>
        /// <remarks><see href="https://docs.microsoft.com/en-us/windows/desktop/SecCrypto/cryptography-algorithms"/></remarks>
        /// <exception cref="ArgumentException"><paramref name="algorithm"/> value is not supported.</exception>
        public IHashAlgorithm GetHashAlgorithm(HashAlgorithms algorithm)
        {
            // Enum.IsDefined rejects any integer cast to the enum type that is not a declared
            // member, so the algorithm object is never built from an undeclared value.
            if (!Enum.IsDefined(typeof(HashAlgorithms), algorithm))
            {
                var e = new ArgumentException("Unsupported hash algorithm.");
                // The failure is logged before it is thrown, so callers that swallow the exception
                // still leave a record.
                Logger.LogError(e, "Exception");
                throw e;
            }

            // Each call returns a new object with its own hash state; callers do not share an
            // accumulator.
            return new HashAlgorithm(algorithm, Logger);
        }

        /// <summary>
        /// Get an algorithm for message authentication code (MAC) capability that uses a secret key in combination with a cryptographic hash function/algorithm.
        /// </summary>
        /// <param name="algorithm">Specifies the algorithm to use to compute a hash.</param>
        /// <returns>A new <see cref="IHmacAlgorithm"/>.</returns>
        /// <remarks><see href="https://docs.microsoft.com/en-us/windows/desktop/SecCrypto/cryptography-algorithms"/></remarks>
        /// <exception cref="ArgumentException"><paramref name="algorithm"/> value is not supported.</exception>
        public IHmacAlgorithm GetHmacAlgorithm(HmacAlgorithms algorithm)
        {
            // This is the same declared-member check as for hash algorithms, applied to the MAC
            // enum.
            if (!Enum.IsDefined(typeof(HmacAlgorithms), algorithm))
            {
                var e = new ArgumentException("Unsupported hash algorithm.");
                Logger.LogError(e, "Exception");
                throw e;
            }

            // Each call returns a new MAC object, which opens its own platform provider.
            return new HmacAlgorithm(algorithm, Logger);
        }
    }
}
