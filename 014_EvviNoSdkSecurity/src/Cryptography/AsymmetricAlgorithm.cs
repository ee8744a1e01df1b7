/*
 * Wraps a WinRT asymmetric key provider to encrypt, decrypt, sign and verify data given as
 * buffers, byte arrays or strings, with one fixed algorithm per instance. The constructor checks
 * the enum value, maps it to a WinRT algorithm name and opens the provider once; that provider is
 * the only state the operations share. Each operation checks its arguments, imports the key from
 * raw bytes on every call, and hands the work to CryptographicEngine. Argument failures throw
 * before any logging, while any exception inside the crypto step is logged as critical and
 * rethrown unchanged.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Security.Cryptography;
using Windows.Security.Cryptography.Core;
using Windows.Storage.Streams;

namespace EvviNo.Sdk.Security.Cryptography
{
    /// <summary>
    /// An implementation of the <see cref="IAsymmetricAlgorithm"/> interface as a wrapper for the WinRT <see cref="AsymmetricAlgorithmNames"/> class.
    /// </summary>
    /// <inheritdoc cref="IAsymmetricAlgorithm"/>
    public class AsymmetricAlgorithm : IAsymmetricAlgorithm
    {
        /// <summary>
        /// Fixed at construction and read only by the name mapping, so the whole instance is bound
        /// to one algorithm.
        /// </summary>
        private readonly AsymmetricAlgorithms algorithm;
        /// <summary>
        /// Opened once in the constructor and reused by every method; keys are not cached, so each
        /// call imports its key again from the bytes it is given.
        /// </summary>
        private readonly AsymmetricKeyAlgorithmProvider algorithmProvider;
        /// <summary>
        /// Receives every critical failure raised inside the crypto steps, plus the error for an
        /// undefined algorithm in the constructor.
        /// </summary>
        private readonly ILogger logger;
        /// <summary>
        /// Creates a <see cref="AsymmetricAlgorithm"/> using the Universal Windows Platform (UWP) <see cref="AsymmetricKeyAlgorithmProvider"/> class.
        /// </summary>
        /// <param name="algorithm">The type of algorithm to use when encrypting and decrypting data.</param>
        /// <param name="logger">A provider that creates <see cref="ILogger"/> instances.</param>
        /// <exception cref="ArgumentNullException">Parameter logger is null.</exception>
        /// <exception cref="ArgumentException">Parameters must not be undefined.</exception>
        public AsymmetricAlgorithm(AsymmetricAlgorithms algorithm, ILogger logger)
        {
            // cache logger.
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));

            // validate argument values.
            if (!Enum.IsDefined(typeof(AsymmetricAlgorithms), algorithm))
            {
                // Enum.IsDefined rejects values outside the declared members, such as a cast
                // integer, before any provider is opened.
                var exception = new ArgumentException("Unsupported cryptographic algorithm.");
                // This uses the parameter, which at this point holds the same instance as the
                // field.
                logger.LogError(exception, "Exception");
                // A rejected algorithm leaves no half-built instance, because the throw happens
                // before the provider is opened.
                throw exception;
            }

            // cache argument values.
            this.algorithm = algorithm;
            // Runs after the field is assigned, because the mapping reads that field. It sits
            // outside any try, so a failure from OpenAlgorithm reaches the caller without being
            // logged.
            algorithmProvider = AsymmetricKeyAlgorithmProvider.OpenAlgorithm(ConvertToAsymmetricAlgorithmName());
        }
        /// <inheritdoc cref="IAsymmetricAlgorithm.Decrypt(string, byte[])"/>
        public string Decrypt(string data, byte[] keyPair)
        {
            // Validation runs before the try, so a null or empty argument throws without a
            // critical log entry.
            ValidStringData(data, nameof(data));
            ValidByteData(keyPair, nameof(keyPair));
            try
            {
                // The ciphertext must be Base64, matching what the string Encrypt overload
                // returns; a FormatException from bad Base64 is caught, logged and rethrown.
                var dataBuffer = Convert.FromBase64String(data).AsBuffer();
                // The key bytes must hold a full key pair, because decryption needs the private
                // half.
                var keyPairBuffer = algorithmProvider.ImportKeyPair(keyPair.AsBuffer());
                // The IV is null in each Encrypt and Decrypt call; the decrypted bytes are read
                // back as UTF-8, the reverse of the UTF-8 step in the string Encrypt overload.
                return CryptographicBuffer.ConvertBinaryToString(BinaryStringEncoding.Utf8, CryptographicEngine.Decrypt(keyPairBuffer, dataBuffer, null));
            }
            catch (Exception exception)
            {
                // Critical level marks any failure once arguments were accepted; the bare rethrow
                // below keeps the original exception and stack trace.
                logger.LogCritical(exception, "Exception");
                throw;
            }
        }
        /// <inheritdoc cref="IAsymmetricAlgorithm.Decrypt(IBuffer, IBuffer)"/>
        public IBuffer Decrypt(IBuffer data, IBuffer keyPair)
        {
            // Both buffers must be non-null and non-empty before anything is imported.
            ValidIBuffer(data, nameof(data));
            ValidIBuffer(keyPair, nameof(keyPair));
            try
            {
                // The buffer is passed straight to the provider without copying to a byte array.
                var pair = algorithmProvider.ImportKeyPair(keyPair);
                return CryptographicEngine.Decrypt(pair, data, null);
            }
            catch (Exception exception)
            {
                logger.LogCritical(exception, "Exception");
                throw;
            }
        }
        /// <inheritdoc cref="IAsymmetricAlgorithm.Decrypt(byte[], byte[])"/>
        public byte[] Decrypt(byte[] data, byte[] keyPair)
        {
            // Byte arrays are checked the same way as buffers: null and zero length are both
            // rejected.
            ValidByteData(data, nameof(data));
            ValidByteData(keyPair, nameof(keyPair));
            try
            {
                var pair = algorithmProvider.ImportKeyPair(keyPair.AsBuffer());
                // The result buffer is copied into a new array so the caller gets a plain byte
                // array.
                return CryptographicEngine.Decrypt(pair, data.AsBuffer(), null).ToArray();
            }
            catch (Exception exception)
            {
                logger.LogCritical(exception, "Exception");
                throw;
            }
        }
        /// <inheritdoc cref="IAsymmetricAlgorithm.Encrypt(IBuffer, IBuffer)"/>
        public IBuffer Encrypt(IBuffer data, IBuffer publicKey)
        {
            // Encryption accepts only the public half, imported with ImportPublicKey, unlike the
            // decrypt and sign paths.
            ValidIBuffer(data, nameof(data));
            ValidIBuffer(publicKey, nameof(publicKey));
            try
            {
                // Any problem with the key bytes while they are imported surfaces here and is
                // logged by the catch.
                var key = algorithmProvider.ImportPublicKey(publicKey);
                return CryptographicEngine.Encrypt(key, data, null);
            }
            catch (Exception exception)
            {
                logger.LogCritical(exception, "Exception");
                throw;
            }
        }
        /// <inheritdoc cref="IAsymmetricAlgorithm.Encrypt(string, byte[])"/>
        public string Encrypt(string data, byte[] publicKey)
        {
            // An empty string is rejected, so the empty plaintext cannot be encrypted through this
            // overload.
            ValidStringData(data, nameof(data));
            ValidByteData(publicKey, nameof(publicKey));
            try
            {
                // The text is encoded as UTF-8. For example, "hello" becomes 5 bytes; with a
                // 2048-bit RSA key the ciphertext is 256 bytes, which the next lines turn into a
                // 344-character Base64 string.
                var dataBuffer = CryptographicBuffer.ConvertStringToBinary(data, BinaryStringEncoding.Utf8);
                var key = algorithmProvider.ImportPublicKey(publicKey.AsBuffer());
                // Base64 makes the binary ciphertext safe to hold in a string and is exactly what
                // the string Decrypt overload expects.
                return Convert.ToBase64String(CryptographicEngine.Encrypt(key, dataBuffer, null).ToArray());
            }
            catch (Exception exception)
            {
                logger.LogCritical(exception, "Exception");
                throw;
            }
        }
        /// <inheritdoc cref="IAsymmetricAlgorithm.Encrypt(byte[], byte[])"/>
        public byte[] Encrypt(byte[] data, byte[] publicKey)
        {
            // Both the plaintext array and the public key array must be non-empty.
            ValidByteData(data, nameof(data));
            ValidByteData(publicKey, nameof(publicKey));
            try
            {
                // The array is wrapped with AsBuffer to meet the WinRT buffer parameter.
                var key = algorithmProvider.ImportPublicKey(publicKey.AsBuffer());
                return CryptographicEngine.Encrypt(key, data.AsBuffer(), null).ToArray();
            }
            catch (Exception exception)
            {
                logger.LogCritical(exception, "Exception");
                throw;
            }
        }
        /// <inheritdoc cref="IAsymmetricAlgorithm.Sign(IBuffer, IBuffer)"/>
        public IBuffer Sign(IBuffer data, IBuffer key)
        {
            // The key must be a full key pair, since signing needs the private key.
            ValidIBuffer(data, nameof(data));
            ValidIBuffer(key, nameof(key));
            try
            {
                // Signing always imports a key pair, so passing a public-only key leads to an
                // import failure that the catch logs.
                var keyPair = algorithmProvider.ImportKeyPair(key);
                return CryptographicEngine.Sign(keyPair, data);
            }
            catch (Exception exception)
            {
                logger.LogCritical(exception, "Exception");
                throw;
            }
        }
        /// <inheritdoc cref="IAsymmetricAlgorithm.Sign(byte[], byte[])"/>
        public byte[] Sign(byte[] data, byte[] key)
        {
            // The byte overload follows the same steps as the buffer overload, with AsBuffer on
            // input and ToArray on output.
            ValidByteData(data, nameof(data));
            ValidByteData(key, nameof(key));
            try
            {
                var keyPair = algorithmProvider.ImportKeyPair(key.AsBuffer());
                // The signature comes back as a new array independent of the engine's buffer.
                return CryptographicEngine.Sign(keyPair, data.AsBuffer()).ToArray();
            }
            catch (Exception exception)
            {
                logger.LogCritical(exception, "Exception");
                throw;
            }
        }
        /// <inheritdoc cref="IAsymmetricAlgorithm.Sign(string, byte[])"/>
        public string Sign(string data, byte[] key)
        {
            // The data and key are checked before the try, so these errors are not logged.
            ValidStringData(data, nameof(data));
            ValidByteData(key, nameof(key));
            try
            {
                var keyPair = algorithmProvider.ImportKeyPair(key.AsBuffer());
                // The text is signed as its UTF-8 bytes, so verification must encode it the same
                // way to match.
                var dataBuffer = CryptographicBuffer.ConvertStringToBinary(data, BinaryStringEncoding.Utf8);
                // The signature is returned as Base64, the form the string VerifySignature
                // overload decodes.
                return Convert.ToBase64String(CryptographicEngine.Sign(keyPair, dataBuffer).ToArray());
            }
            catch (Exception exception)
            {
                logger.LogCritical(exception, "Exception");
                throw;
            }
        }
        /// <inheritdoc cref="IAsymmetricAlgorithm.VerifySignature(IBuffer, IBuffer, IBuffer)"/>
        public bool VerifySignature(IBuffer data, IBuffer key, IBuffer signature)
        {
            // All three buffers must be non-empty, the signature included.
            ValidIBuffer(data, nameof(data));
            ValidIBuffer(key, nameof(key));
            ValidIBuffer(signature, nameof(signature));
            try
            {
                // Verification here also imports a key pair, so the key argument must contain
                // private key material, not only a public key.
                var keyPair = algorithmProvider.ImportKeyPair(key);
                // A signature that does not match returns false; only import or engine errors
                // reach the catch.
                return CryptographicEngine.VerifySignature(keyPair, data, signature);
            }
            catch (Exception exception)
            {
                logger.LogCritical(exception, "Exception");
                throw;
            }
        }
        /// <inheritdoc cref="IAsymmetricAlgorithm.VerifySignature(byte[], byte[], byte[])"/>
        public bool VerifySignature(byte[] data, byte[] key, byte[] signature)
        {
            // Each of the three arrays is checked in turn, and the first that fails stops the
            // call.
            ValidByteData(data, nameof(data));
            ValidByteData(key, nameof(key));
            ValidByteData(signature, nameof(signature));
            try
            {
                var keyPair = algorithmProvider.ImportKeyPair(key.AsBuffer());
                // All three arrays are wrapped as buffers for the engine without any further
                // conversion.
                return CryptographicEngine.VerifySignature(keyPair, data.AsBuffer(), signature.AsBuffer());
            }
            catch (Exception exception)
            {
                logger.LogCritical(exception, "Exception");
                throw;
            }
        }
        /// <inheritdoc cref="IAsymmetricAlgorithm.VerifySignature(string, byte[], string)"/>
        public bool VerifySignature(string data, byte[] key, string signature)
        {
            // The signature string is checked only for null or empty here; its Base64 form is
            // checked later, inside the try.
            ValidStringData(data, nameof(data));
            ValidByteData(key, nameof(key));
            ValidStringData(signature, nameof(signature));
            try
            {
                var keyPair = algorithmProvider.ImportKeyPair(key.AsBuffer());
                // UTF-8 encoding matches the string Sign overload, so text signed there verifies
                // here.
                var dataBuffer = CryptographicBuffer.ConvertStringToBinary(data, BinaryStringEncoding.Utf8);
                // A signature that is not valid Base64 throws a FormatException that is logged and
                // rethrown rather than returning false.
                var signatureBuffer = Convert.FromBase64String(signature).AsBuffer();
                return CryptographicEngine.VerifySignature(keyPair, dataBuffer, signatureBuffer);
            }
            catch (Exception exception)
            {
                logger.LogCritical(exception, "Exception");
                throw;
            }
        }

        /// <summary>
        /// Converts an <see cref="AsymmetricAlgorithms"/> enumeration value to the WinRT algorithm name.
        /// </summary>
        /// <returns>The WinRT encryption algorithm name.</returns>
        /// <remarks>Defaults to RSASIGN_PKCS1_SHA256.</remarks>
        private string ConvertToAsymmetricAlgorithmName() => algorithm switch
        {
            AsymmetricAlgorithms.DigitalSignatureAlgorithmSHA1 => AsymmetricAlgorithmNames.DsaSha1,
            AsymmetricAlgorithms.DigitalSignatureAlgorithmSHA256 => AsymmetricAlgorithmNames.DsaSha256,
            AsymmetricAlgorithms.EllipticCurveDigitalSignatureAlgorithmP256SHA256 => AsymmetricAlgorithmNames.EcdsaP256Sha256,
            AsymmetricAlgorithms.EllipticCurveDigitalSignatureAlgorithmP384SHA384 => AsymmetricAlgorithmNames.EcdsaP384Sha384,
            AsymmetricAlgorithms.EllipticCurveDigitalSignatureAlgorithmP521SHA512 => AsymmetricAlgorithmNames.EcdsaP521Sha512,
            AsymmetricAlgorithms.RsaEncryptionOaepSHA1 => AsymmetricAlgorithmNames.RsaOaepSha1,
            AsymmetricAlgorithms.RsaEncryptionOaepSHA256 => AsymmetricAlgorithmNames.RsaOaepSha256,
            AsymmetricAlgorithms.RsaEncryptionOaepSHA384 => AsymmetricAlgorithmNames.RsaOaepSha384,
            AsymmetricAlgorithms.RsaEncryptionOaepSHA512 => AsymmetricAlgorithmNames.RsaOaepSha512,
            AsymmetricAlgorithms.RsaEncryptionPkcs1 => AsymmetricAlgorithmNames.RsaPkcs1,
            AsymmetricAlgorithms.RsaSignatureSHA1 => AsymmetricAlgorithmNames.RsaSignPkcs1Sha1,
            AsymmetricAlgorithms.RsaSignatureSHA256 => AsymmetricAlgorithmNames.RsaSignPkcs1Sha256,
            AsymmetricAlgorithms.RsaSignatureSHA384 => AsymmetricAlgorithmNames.RsaSignPkcs1Sha384,
            AsymmetricAlgorithms.RsaSignatureSHA512 => AsymmetricAlgorithmNames.RsaSignPkcs1Sha512,
            AsymmetricAlgorithms.RsaSignaturePssSHA1 => AsymmetricAlgorithmNames.RsaSignPssSha1,
            AsymmetricAlgorithms.RsaSignaturePssSHA256 => AsymmetricAlgorithmNames.RsaSignPssSha256,
            AsymmetricAlgorithms.RsaSignaturePssSHA384 => AsymmetricAlgorithmNames.RsaSignPssSha384,
            AsymmetricAlgorithms.RsaSignaturePssSHA512 => AsymmetricAlgorithmNames.RsaSignPssSha512,
            _ => AsymmetricAlgorithmNames.RsaSignPkcs1Sha256
        };
        /// <summary>
        /// Determines whether the byte data is either null or has a zero length.
        /// </summary>
        /// <param name="data">An array of byte's.</param>
        /// <param name="parameterName">The name of the parameter being validated.</param>
        /// <exception cref="ArgumentNullException">The parameter was null or has a zero length.</exception>
        private void ValidByteData(byte[] data, string parameterName)
        {
            // A null array and an empty array fail the same way; the exception's ParamName is
            // always "data", and the caller's parameter name appears only in the message.
            if (data == null || data.Length == 0)
                throw new ArgumentNullException(nameof(data), $"Parameter {parameterName} cannot be null or have a zero length.");
        }
        /// <summary>
        /// Determines whether the byte buffer is either null or has a zero length.
        /// </summary>
        /// <param name="data">A byte buffer.</param>
        /// <param name="parameterName">The name of the parameter being validated.</param>
        /// <exception cref="ArgumentNullException">The parameter was null or has a zero length.</exception>
        private void ValidIBuffer(IBuffer data, string parameterName)
        {
            // IBuffer.Length is unsigned, so the <= 0 test only matches zero.
            if (data is null || data.Length <= 0)
                throw new ArgumentNullException(nameof(data), $"Parameter {parameterName} cannot be null or have a zero length.");
        }
        /// <summary>
        /// Determines whether a string is either null or empty.
        /// </summary>
        /// <exception cref="ArgumentException">The parameter was null or empty.</exception>
        private void ValidStringData(string data, string parameterName)
        {
            // Only null and "" are rejected; a whitespace-only string passes and is encoded or
            // decoded as given.
            if (string.IsNullOrEmpty(data))
                throw new ArgumentException($"Parameter {parameterName} cannot be null or empty.");
        }
    }
}
