using Microsoft.Extensions.Logging;
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Security.Cryptography;
using Windows.Security.Cryptography.Core;
using Windows.Storage.Streams;
using EvviNo.Hub.Sdk.Validation;

namespace EvviNo.Sdk.Security.Hash
{
    /// <summary>
    /// Generate a Message Authentication Code (MAC) to authenticate the origin and verify that data has not been modified.
    /// </summary>
    public class HmacAlgorithm : IHmacAlgorithm
    {
        /// <summary>
        /// The algorithm is fixed at construction; the provider below is opened from it.
        /// </summary>
        private HmacAlgorithms algorithm { get; }
        private ILogger Logger { get; }
        private MacAlgorithmProvider Provider { get; set; }

        /// <summary>
        /// Initialize a new instance of <see cref="HmacAlgorithm"/> class.
        /// </summary>
        /// <param name="algorithm">The <see cref="HmacAlgorithms"/> cryptographic algorithm to use to compute a hash.</param>
        /// <param name="logger">Instance of <see cref="ILogger"/> to log output messages for all activity done by this instance of provider class.</param>
        public HmacAlgorithm(HmacAlgorithms algorithm, ILogger logger)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Logger = logger;

            // The value is checked again because the constructor is public and can bypass
            // HashProvider.
            if (!Enum.IsDefined(typeof(HmacAlgorithms), algorithm))
            {
                var e = new ArgumentException("Unsupported HMAC algorithm.");
                Logger.LogCritical(e, "Exception");
                throw e;
            }
            this.algorithm = algorithm;

            // The MAC provider is opened once per instance, but keys are created from it on every
            // Sign or Verify call, so no key material is kept between calls.
            Provider = MacAlgorithmProvider.OpenAlgorithm(ConvertToHmacAlgorithmName());
        }

        /// <summary>
        /// Create a digital signature for a text string and returns the signature as a base64 string.
        /// </summary>
        /// <param name="data">The text data.</param>
        /// <param name="key">The key to use to sign the text.</param>
        /// <returns>The data signature as a base64 string.</returns>
        /// <remarks>Corresponds to NCryptSignHash and BCryptSignHash functions</remarks>
        public string Sign(string data, byte[] key)
        {
            try
            {
                Validator.ValidateString(data, nameof(data));
                Validator.ValidateByteArray(key, nameof(key));

                // The text is encoded as UTF-8 before signing. The string overload of
                // VerifySignature uses the same encoding, so a signature made here verifies there.
                var buffer = CryptographicBuffer.ConvertStringToBinary(data, BinaryStringEncoding.Utf8);
                // The string overload returns the MAC as Base64 text. The string overloads of
                // VerifySignature expect the same encoding.
                return Convert.ToBase64String(Sign(buffer, key).ToArray());
            }
            catch (Exception e)
            {
                Logger.LogCritical(e, "Exception");
                throw;
            }
        }

        /// <summary>
        /// Create a digital signature for data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="key">The key to use to sign the text.</param>
        /// <returns>An <see cref="IBuffer"/> object that contains the message authentication code (MAC).</returns>
        /// <remarks>Corresponds to NCryptSignHash and BCryptSignHash functions</remarks>
        public byte[] Sign(byte[] data, byte[] key)
        {
            try
            {
                Validator.ValidateByteArray(data, nameof(data));
                Validator.ValidateByteArray(key, nameof(key));

                // The byte arrays are wrapped as buffers and go down to the buffer overload, where
                // the key object is created.
                return Sign(data.AsBuffer(), key.AsBuffer()).ToArray();
            }
            catch (Exception e)
            {
                Logger.LogCritical(e, "Exception");
                throw;
            }
        }

        /// <summary>
        /// Create a digital signature for data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="key">The key to use to sign the text.</param>
        /// <returns>An <see cref="IBuffer"/> object that contains the message authentication code (MAC).</returns>
        /// <remarks>Corresponds to NCryptSignHash and BCryptSignHash functions</remarks>
        public IBuffer Sign(IBuffer data, byte[] key)
        {
            try
            {
                Validator.ValidateObject(data, nameof(data));
                Validator.ValidateByteArray(key, nameof(key));

                return Sign(data, key.AsBuffer());
            }
            catch (Exception e)
            {
                Logger.LogCritical(e, "Exception");
                throw;
            }
        }

        /// <summary>
        /// Create a digital signature for data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="key">An <see cref="IBuffer"/> object that contains the key. This is the key used to create the signature.</param>
        /// <returns>An <see cref="IBuffer"/> object that contains the message authentication code (MAC).</returns>
        /// <remarks>Corresponds to NCryptSignHash and BCryptSignHash functions</remarks>
        public IBuffer Sign(IBuffer data, IBuffer key)
        {
            try
            {
                Validator.ValidateObject(data, nameof(data));
                Validator.ValidateObject(key, nameof(key));

                // The raw key bytes become a platform key for the algorithm chosen at
                // construction, so the same bytes give different MACs under different algorithms.
                var signingKey = Provider.CreateKey(key);
                // Every Sign overload ends in this private call, so all of them produce the same
                // MAC for the same data and key.
                return Sign(data, signingKey);
            }
            catch (Exception e)
            {
                Logger.LogCritical(e, "Exception");
                throw;
            }
        }

        /// <summary>
        /// Verifies that a digital signature is valid by calculating the signature on the data by using the specified hash algorithm and key and comparing the result to the provided signature.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="key">The key to use to for signing.</param>
        /// <param name="hmacSignature">The signature that contains the encoded representation of the signature.</param>
        /// <returns>True if the signature is valid; otherwise, false.</returns>
        /// <remarks>Corresponds to NCryptVerifySignature and BCryptVerifySignature functions.</remarks>
        public bool VerifySignature(string data, byte[] key, string hmacSignature)
        {
            try
            {
                Validator.ValidateString(data, nameof(data));
                Validator.ValidateByteArray(key, nameof(key));
                Validator.ValidateString(hmacSignature, nameof(hmacSignature));

                // This overload creates the key and verifies directly instead of chaining, but it
                // uses the same UTF-8 encoding and key creation as the string Sign.
                var signingKey = Provider.CreateKey(key.AsBuffer());

                var dataBuffer = CryptographicBuffer.ConvertStringToBinary(data, BinaryStringEncoding.Utf8);
                // Text that is not valid Base64 makes FromBase64String throw a FormatException,
                // which is logged and rethrown rather than returned as false.
                var sigBuffer = Convert.FromBase64String(hmacSignature).AsBuffer();

                // The platform compares a freshly computed MAC with the supplied one and returns
                // false on a mismatch. A wrong key or wrong data gives false, not an exception.
                return CryptographicEngine.VerifySignature(signingKey, dataBuffer, sigBuffer);
            }
            catch (Exception e)
            {
                Logger.LogCritical(e, "Exception");
                throw;
            }
        }

        /// <summary>
        /// Verifies that a digital signature is valid by calculating the signature on the data by using the specified hash algorithm and key and comparing the result to the provided signature.
        /// </summary>
        /// <param name="data">A <see cref="IBuffer"/> object that contains the data.</param>
        /// <param name="key">The key to use to for signing.</param>
        /// <param name="hmacSignature">A <see cref="IBuffer"/> object that contains the encoded representation of the signature.</param>
        /// <returns>True if the signature is valid; otherwise, false.</returns>
        /// <remarks>Corresponds to NCryptVerifySignature and BCryptVerifySignature functions.</remarks>
        public bool VerifySignature(byte[] data, byte[] key, byte[] hmacSignature)
        {
            try
            {
                Validator.ValidateByteArray(data, nameof(data));
                Validator.ValidateByteArray(hmacSignature, nameof(hmacSignature));
                Validator.ValidateByteArray(key, nameof(key));

                var signingKey = Provider.CreateKey(key.AsBuffer());

                // The raw signature bytes are compared as they are, with no Base64 decoding on
                // this path.
                return CryptographicEngine.VerifySignature(signingKey, data.AsBuffer(), hmacSignature.AsBuffer());
            }
            catch (Exception e)
            {
                Logger.LogCritical(e, "Exception");
                throw;
            }
        }

        /// <summary>
        /// Verifies that a digital signature is valid by calculating the signature on the data by using the specified hash algorithm and key and comparing the result to the provided signature.
        /// </summary>
        /// <param name="data">A <see cref="IBuffer"/> object that contains the data.</param>
        /// <param name="key">The key to use to for signing.</param>
        /// <param name="hmacSignature">The signature that contains the encoded representation of the signature.</param>
        /// <returns>True if the signature is valid; otherwise, false.</returns>
        /// <remarks>Corresponds to NCryptVerifySignature and BCryptVerifySignature functions.</remarks>
        public bool VerifySignature(IBuffer data, byte[] key, byte[] hmacSignature)
        {
            try
            {
                Validator.ValidateObject(data, nameof(data));
                Validator.ValidateByteArray(hmacSignature, nameof(hmacSignature));
                Validator.ValidateByteArray(key, nameof(key));

                // The arrays are wrapped as buffers and go on to the all-buffer overload, which
                // creates the key.
                return VerifySignature(data, key.AsBuffer(), hmacSignature.AsBuffer());
            }
            catch (Exception e)
            {
                Logger.LogCritical(e, "Exception");
                throw;
            }
        }

        /// <summary>
        /// Verifies that a digital signature is valid by calculating the signature on the data by using the specified hash algorithm and key and comparing the result to the provided signature.
        /// </summary>
        /// <param name="data">An <see cref="IBuffer"/> object that contains the data.</param>
        /// <param name="key">An <see cref="IBuffer"/> object that contains the key to use for signing.</param>
        /// <param name="hmacSignature">The signature that contains the encoded representation of the signature.</param>
        /// <returns>True if the signature is valid; otherwise, false.</returns>
        /// <remarks>Corresponds to NCryptVerifySignature and BCryptVerifySignature functions.</remarks>
        public bool VerifySignature(IBuffer data, IBuffer key, byte[] hmacSignature)
        {
            try
            {
                Validator.ValidateObject(data, nameof(data));
                Validator.ValidateByteArray(hmacSignature, nameof(hmacSignature));
                Validator.ValidateObject(key, nameof(key));

                // Only the signature needs wrapping here; the key is already a buffer.
                return VerifySignature(data, key, hmacSignature.AsBuffer());
            }
            catch (Exception e)
            {
                Logger.LogCritical(e, "Exception");
                throw;
            }
        }

        /// <summary>
        /// Verifies that a digital signature is valid by calculating the signature on the data by using the specified hash algorithm and key and comparing the result to the provided signature.
        /// </summary>
        /// <param name="data">A <see cref="IBuffer"/> object that contains the data.</param>
        /// <param name="key">The key to use to for signing.</param>
        /// <param name="hmacSignature">The base64 encoded representation of the signature.</param>
        /// <returns>True if the signature is valid; otherwise, false.</returns>
        /// <remarks>Corresponds to NCryptVerifySignature and BCryptVerifySignature functions.</remarks>
        public bool VerifySignature(IBuffer data, byte[] key, string hmacSignature)
        {
            try
            {
                Validator.ValidateObject(data, nameof(data));
                Validator.ValidateString(hmacSignature, nameof(hmacSignature));
                Validator.ValidateByteArray(key, nameof(key));

                // A malformed Base64 signature throws here before any key is created.
                var sigBuffer = Convert.FromBase64String(hmacSignature).AsBuffer();
                return VerifySignature(data, key.AsBuffer(), sigBuffer);
            }
            catch (Exception e)
            {
                Logger.LogCritical(e, "Exception");
                throw;
            }
        }

        /// <summary>
        /// Verifies that a digital signature is valid by calculating the signature on the data by using the specified hash algorithm and key and comparing the result to the provided signature.
        /// </summary>
        /// <param name="data">A <see cref="IBuffer"/> object that contains the data.</param>
        /// <param name="key">The key to use to for signing.</param>
        /// <param name="hmacSignature">The signature that contains the encoded representation of the signature.</param>
        /// <returns>True if the signature is valid; otherwise, false.</returns>
        /// <remarks>Corresponds to NCryptVerifySignature and BCryptVerifySignature functions.</remarks>
        public bool VerifySignature(IBuffer data, IBuffer key, string hmacSignature)
        {
            try
            {
                Validator.ValidateObject(data, nameof(data));
                Validator.ValidateString(hmacSignature, nameof(hmacSignature));
                Validator.ValidateObject(key, nameof(key));

                // The signature is Base64-decoded the same way as in the other string overloads,
                // so it matches the output of the string Sign.
                var sigBuffer = Convert.FromBase64String(hmacSignature).AsBuffer();
                return VerifySignature(data, key, sigBuffer);
            }
            catch (Exception e)
            {
                Logger.LogCritical(e, "Exception");
                throw;
            }
        }

        /// <summary>
        /// Verifies that a digital signature is valid by calculating the signature on the data by using the specified hash algorithm and key and comparing the result to the provided signature.
        /// </summary>
        /// <param name="data">An <see cref="IBuffer"/> object that contains the data.</param>
        /// <param name="key">The key to use to for signing.</param>
        /// <param name="hmacSignature">An <see cref="IBuffer"/> that contains the encoded representation of the signature.</param>
        /// <returns>True if the signature is valid; otherwise, false.</returns>
        /// <remarks>Corresponds to NCryptVerifySignature and BCryptVerifySignature functions.</remarks>
        public bool VerifySignature(IBuffer data, IBuffer key, IBuffer hmacSignature)
        {
            try
            {
                Validator.ValidateObject(data, nameof(data));
                Validator.ValidateObject(hmacSignature, nameof(hmacSignature));
                Validator.ValidateObject(key, nameof(key));

                // The key is created from the key bytes on every call, so the same instance can
                // verify with different keys.
                var signingKey = Provider.CreateKey(key);
                return VerifySignature(data, signingKey, hmacSignature);
            }
            catch (Exception e)
            {
                Logger.LogCritical(e, "Exception");
                throw;
            }
        }

        /// <summary>
        /// This maps the SDK enum to the platform MAC name. AesCmac is a cipher-based MAC rather
        /// than an HMAC, but it goes through the same Sign and Verify paths. A declared member not
        /// listed falls back to HMAC-SHA256.
        /// </summary>
        private string ConvertToHmacAlgorithmName()
        {
            switch (algorithm)
            {
                case HmacAlgorithms.AesCmac:
                    return MacAlgorithmNames.AesCmac;

                case HmacAlgorithms.HmacMd5:
                    return MacAlgorithmNames.HmacMd5;

                case HmacAlgorithms.HmacSha1:
                    return MacAlgorithmNames.HmacSha1;

                case HmacAlgorithms.HmacSha256:
                    return MacAlgorithmNames.HmacSha256;

                case HmacAlgorithms.HmacSha384:
                    return MacAlgorithmNames.HmacSha384;

                case HmacAlgorithms.HmacSha512:
                    return MacAlgorithmNames.HmacSha512;

                default:
                    return MacAlgorithmNames.HmacSha256;
            }
        }

        /// <summary>
        /// All public Sign overloads end here once a platform key exists.
        /// </summary>
        private IBuffer Sign(IBuffer data, CryptographicKey key)
        {
            try
            {
                return CryptographicEngine.Sign(key, data);
            }
            catch (Exception e)
            {
                Logger.LogCritical(e, "Exception");
                throw;
            }
        }

        /// <summary>
        /// All VerifySignature overloads that take buffers end here, so this is the single place
        /// where the comparison happens.
        /// </summary>
        private bool VerifySignature(IBuffer data, CryptographicKey key, IBuffer hmacSignature)
        {
            try
            {
                Validator.ValidateObject(data, nameof(data));
                Validator.ValidateObject(hmacSignature, nameof(hmacSignature));
                Validator.ValidateObject(key, nameof(key));

                return CryptographicEngine.VerifySignature(key, data, hmacSignature);
            }
            catch (Exception e)
            {
                Logger.LogCritical(e, "Exception");
                throw;
            }
        }
    }
}
