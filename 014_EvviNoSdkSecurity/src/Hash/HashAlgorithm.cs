using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Security.Cryptography;
using Windows.Security.Cryptography.Core;
using Windows.Storage.Streams;
using EvviNo.Hub.Sdk.Validation;

namespace EvviNo.Sdk.Security.Hash
{
    /// <summary>
    /// This class holds one running hash for Append and GetValueAndReset. The HashData overloads
    /// hash in one shot, except the Stream overload, which uses the running hash.
    /// </summary>
    public class HashAlgorithm : IHashAlgorithm
    {
        /// <summary>
        /// This initializer only holds until the constructor assigns the checked value.
        /// </summary>
        private HashAlgorithms Algorithm { get; } = HashAlgorithms.Sha256;
        private Windows.Security.Cryptography.Core.HashAlgorithmProvider HashProvider { get; }
        private CryptographicHash Hash { get; }
        private ILogger Logger { get; }

        public HashAlgorithm(HashAlgorithms algorithm, ILogger logger)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Logger = logger;

            // The value is checked again here because the constructor is public and can be called
            // without going through HashProvider.
            if (!Enum.IsDefined(typeof(HashAlgorithms), algorithm))
            {
                var e = new ArgumentException("Unsupported cryptographic algorithm.");
                Logger.LogError(e, "Exception");
                throw e;
            }

            Algorithm = algorithm;
            // The platform provider is opened once per instance and reused by every one-shot
            // HashData call.
            HashProvider = HashAlgorithmProvider.OpenAlgorithm(ConvertToHashAlgorithmName());
            // This running hash object lives for the whole instance. Data appended through any
            // Append overload stays in it until GetValueAndReset is called.
            Hash = HashProvider.CreateHash();
        }

        /// <summary>
        /// Appends data to the hash.
        /// </summary>
        /// <param name="data"> The data to append.</param>
        public void Append(byte[] data)
        {
            try
            {
                Validator.ValidateByteArray(data, nameof(data));
                // Byte arrays are wrapped as buffers and go through the buffer overload, so all
                // Append paths feed the same running hash.
                Append(data.AsBuffer());
            }
            catch (Exception e)
            {
                Logger.LogCritical(e, "Exception");
                throw;
            }
        }

        /// <summary>
        /// Appends data to the hash.
        /// </summary>
        /// <param name="data"> The data to append.</param>
        public void Append(string data)
        {
            try
            {
                Validator.ValidateStringWithWhitespace(data, nameof(data));
                // Text is encoded as UTF-8 before hashing, so the same string always gives the
                // same bytes.
                var buffer = CryptographicBuffer.ConvertStringToBinary(data, BinaryStringEncoding.Utf8);
                Append(buffer);
            }
            catch (Exception e)
            {
                Logger.LogCritical(e, "Exception");
                throw;
            }
        }

        /// <summary>
        /// Appends data to the hash.
        /// </summary>
        /// <param name="data"> The data to append.</param>
        public void Append(IBuffer data)
        {
            try
            {
                Validator.ValidateObject(data, nameof(data));
                Hash.Append(data);
            }
            catch (Exception e)
            {
                Logger.LogCritical(e, "Exception");
                throw;
            }
        }

        /// <summary>
        /// Gets the currently accumulated hash value and resets the accumulator by clearing the data that has been added to it.
        /// </summary>
        /// <returns>An object that contains the hash value.</returns>
        /// <remarks>https://docs.microsoft.com/en-us/uwp/api/windows.security.cryptography.core.cryptographichash.getvalueandreset</remarks>
        public byte[] GetValueAndReset()
        {
            // Reading the value also clears the running hash, so a second call without new Append
            // calls returns the digest of empty input.
            return Hash.GetValueAndReset().ToArray();
        }

        /// <summary>
        /// Creates a cryptographic hash value from a specified string.
        /// </summary>
        /// <param name="data"> The input data.</param>
        /// <returns>An object that contains the hash value.</returns>
        /// <remarks>https://docs.microsoft.com/en-us/uwp/api/windows.security.cryptography.core.hashalgorithmprovider.hashdata</remarks>
        public string HashData(string data)
        {
            try
            {
                Validator.ValidateStringWithWhitespace(data, nameof(data));
                var buffer = CryptographicBuffer.ConvertStringToBinary(data, BinaryStringEncoding.Utf8);
                var hashedBuffer = HashData(buffer);
                // The string overload returns the digest as Base64 text rather than raw bytes.
                var encodedValue = Convert.ToBase64String(hashedBuffer.ToArray());
                return encodedValue;
            }
            catch (Exception e)
            {
                Logger.LogCritical(e, "Exception");
                throw;
            }
        }

        /// <summary>
        /// Creates a cryptographic hash value from a specified string.
        /// </summary>
        /// <param name="data"> The input data.</param>
        /// <returns>An object that contains the hash value.</returns>
        /// <remarks>https://docs.microsoft.com/en-us/uwp/api/windows.security.cryptography.core.hashalgorithmprovider.hashdata</remarks>
        public byte[] HashData(byte[] data)
        {
            try
            {
                Validator.ValidateByteArray(data, nameof(data));
                return HashData(data.AsBuffer()).ToArray();
            }
            catch (Exception e)
            {
                Logger.LogCritical(e, "Exception");
                throw;
            }
        }

        /// <summary>
        /// Creates a cryptographic hash value from a specified string.
        /// </summary>
        /// <param name="data"> The input data.</param>
        /// <returns>An object that contains the hash value.</returns>
        /// <remarks>https://docs.microsoft.com/en-us/uwp/api/windows.security.cryptography.core.hashalgorithmprovider.hashdata</remarks>
        public IBuffer HashData(IBuffer data)
        {
            try
            {
                Validator.ValidateObject(data, nameof(data));
                // This one-shot call does not touch the running hash, so it can be mixed with
                // Append calls without changing their result.
                var hashedData = HashProvider.HashData(data);
                return hashedData;
            }
            catch (Exception e)
            {
                Logger.LogCritical(e, "Exception");
                throw;
            }
        }

        /// <summary>
        /// This hashes from the stream's current Position to its Length, and it needs a stream that
        /// reports both. Because it goes through Append and GetValueAndReset, anything appended
        /// earlier without a reset is included, and the running hash is cleared afterwards.
        /// </summary>
        public byte[] HashData(Stream stream)
        {
            try
            {
                Validator.ValidateObject(stream, nameof(stream));

                byte[] arr = new byte[1024];

                while (stream.CanRead && stream.Position < stream.Length)
                {
                    // The last chunk is shrunk to the bytes that remain. For example, a stream of
                    // 2500 bytes read from position 0 gives chunks of 1024, 1024 and 452.
                    if ((stream.Position + 1024) > stream.Length)
                    {
                        arr = new byte[stream.Length - stream.Position];
                    }
                    Array.Clear(arr, 0, arr.Length);
                    int read = stream.Read(arr, 0, arr.Length);
                    if (read <= 0)
                    {
                        break;
                    }

                    Append(arr.AsBuffer(0, read));
                }

                return GetValueAndReset();
            }
            catch (Exception e)
            {
                Logger.LogCritical(e, "Exception");
                throw;
            }
        }

        /// <summary>
        /// This maps the SDK enum to the platform algorithm name. A declared member not listed here
        /// falls back to SHA-256.
        /// </summary>
        private string ConvertToHashAlgorithmName()
        {
            switch (Algorithm)
            {
                case HashAlgorithms.Md5:
                    return HashAlgorithmNames.Md5;

                case HashAlgorithms.Sha1:
                    return HashAlgorithmNames.Sha1;

                case HashAlgorithms.Sha256:
                    return HashAlgorithmNames.Sha256;

                case HashAlgorithms.Sha384:
                    return HashAlgorithmNames.Sha384;

                case HashAlgorithms.Sha512:
                    return HashAlgorithmNames.Sha512;

                default:
                    return HashAlgorithmNames.Sha256;
            }
        }
    }
}
