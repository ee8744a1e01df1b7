using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Windows.Storage.Streams;

namespace EvviNo.Sdk.Security.Cryptography
{
    /// <summary>
    /// A <see cref="ICryptographicStreamProvider"/> that returns a cryptographic stream for a supported symmetric algorithm.
    /// </summary>
    public class CryptographicStreamProvider : ICryptographicStreamProvider
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CryptographicStreamProvider"/> class.
        /// </summary>
        public CryptographicStreamProvider(ILogger logger)
        {
            // The logger is required because each unsupported or unknown algorithm is logged
            // before its exception is thrown.
            Logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }
        /// <summary>
        /// A provider that creates <see cref="ILogger"/> instances.
        /// </summary>
        private ILogger Logger { get; set; }
        /// <inheritdoc cref="ICryptographicStreamProvider.GetCryptographicStreamAsync(SymmetricAlgorithms, IRandomAccessStream, IBuffer, IBuffer, string)"/>
        public Task<IRandomAccessStream> GetCryptographicStreamAsync(SymmetricAlgorithms algorithm, IRandomAccessStream stream, IBuffer key, IBuffer iv, string contentType = null) => Task.Run<IRandomAccessStream>(() =>
        {
            // determine which cryptographic stream to return.
            switch (algorithm)
            {
                // AES-CBC is the only mode that returns a stream; the stream, key, IV and content
                // type are passed through unchecked.
                case SymmetricAlgorithms.AesCbc: return new AesCryptographicStream(Logger, stream, key, iv, contentType);
                // Each listed mode below falls through to one shared block that logs and throws,
                // so adding support for one means moving it out of this group.
                case SymmetricAlgorithms.AesCcm: // AES with Counter with CBC-MAC (CBC-MAC) also known as AES-CCM.
                case SymmetricAlgorithms.AesCfb: // AES Cipher Feedback mode (CFB) with a configurable feedback size.
                case SymmetricAlgorithms.AesEcb: // AES Electronic Codebook (ECB) mode.
                case SymmetricAlgorithms.AesGcm: // AES with Galois/Counter Mode (GCM).
                case SymmetricAlgorithms.AesRawCbc: // AES with Cipher Block Chaining mode (CBC) where no padding scheme is applied.
                case SymmetricAlgorithms.AesRawEcb: // AES Electronic Codebook (ECB) mode where no padding scheme is applied.
                case SymmetricAlgorithms.DesCbc: // Data Encryption Standard (DES) in Cipher Block Chaining (CBC) mode.
                case SymmetricAlgorithms.DesEcb: // DES in Electronic Codebook (ECB) mode.
                case SymmetricAlgorithms.DesRawCbc: // DES with Cipher Block Chaining mode (CBC) where no padding scheme is applied.
                case SymmetricAlgorithms.DesRawEcb: // DES Electronic Codebook (ECB) mode where no padding scheme is applied.
                case SymmetricAlgorithms.Rc2Cbc: // Rivest's Cipher #2 (RC2) in Cipher Block Chaining (CBC) mode.
                case SymmetricAlgorithms.Rc2Ecb: // RC2 in Electronic Codebook (ECB) mode.
                case SymmetricAlgorithms.Rc2RawCbc: // RC2 with Cipher Block Chaining mode (CBC) where no padding scheme is applied.
                case SymmetricAlgorithms.Rc2RawEcb: // RC2 Electronic Codebook (ECB) mode where no padding scheme is applied.
                case SymmetricAlgorithms.Rc4: // Rivest Cipher 4 (RC4).
                    {
                        // These failures are thrown inside Task.Run, so callers see them only when
                        // they await the returned task.
                        var notSupported = new NotImplementedException($"Cryptographic stream {algorithm} is currently not supported.");
                        Logger.LogError("Cryptographic stream not implemented: {algorithm}", algorithm);
                        throw notSupported;
                    }
                default:
                    // Reached by values not named above, such as an undefined cast enum value;
                    // this case is logged as critical, unlike the known but unsupported modes.
                    var exception = new NotImplementedException($"Unknown cryptographic stream.");
                    Logger.LogCritical(exception, "Algorithm {algorithm}", algorithm);
                    throw exception;
            }
        });
    }
}
