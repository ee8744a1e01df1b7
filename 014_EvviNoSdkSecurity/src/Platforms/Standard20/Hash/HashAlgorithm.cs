using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using EvviNo.Hub.Sdk.Validation;

namespace EvviNo.Sdk.Security.Hash
{
    /// <summary>
    /// The netstandard2.0 build of HashAlgorithm (the Windows Runtime one is src/Hash/HashAlgorithm.cs),
    /// with the same checks and encodings; IncrementalHash of System.Security.Cryptography does the
    /// hashing.
    /// </summary>
    public class HashAlgorithm : IHashAlgorithm
    {
        private HashAlgorithmName Algorithm { get; }
        private ILogger Logger { get; }

        public HashAlgorithm(HashAlgorithms algorithm, ILogger logger)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Logger = logger;

            if (!Enum.IsDefined(typeof(HashAlgorithms), algorithm))
            {
                var e = new ArgumentException("Unsupported cryptographic algorithm.");
                Logger.LogError(e, "Exception");
                throw e;
            }

            Algorithm = ConvertToHashAlgorithmName(algorithm);
        }

        /// <summary>
        /// Text is encoded as UTF-8 and the digest returned as Base64 text.
        /// </summary>
        public string HashData(string data)
        {
            try
            {
                Validator.ValidateStringWithWhitespace(data, nameof(data));
                return Convert.ToBase64String(Hash(Encoding.UTF8.GetBytes(data)));
            }
            catch (Exception e)
            {
                Logger.LogCritical(e, "Exception");
                throw;
            }
        }

        public byte[] HashData(byte[] data)
        {
            try
            {
                Validator.ValidateByteArray(data, nameof(data));
                return Hash(data);
            }
            catch (Exception e)
            {
                Logger.LogCritical(e, "Exception");
                throw;
            }
        }

        /// <summary>
        /// This hashes from the stream's current Position to its Length, in chunks of 1024 bytes, and
        /// it needs a stream that reports both.
        /// </summary>
        public byte[] HashData(Stream stream)
        {
            try
            {
                Validator.ValidateObject(stream, nameof(stream));

                using (var hash = IncrementalHash.CreateHash(Algorithm))
                {
                    byte[] arr = new byte[1024];

                    while (stream.CanRead && stream.Position < stream.Length)
                    {
                        // The last chunk is shrunk to the bytes that remain.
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

                        hash.AppendData(arr, 0, read);
                    }

                    return hash.GetHashAndReset();
                }
            }
            catch (Exception e)
            {
                Logger.LogCritical(e, "Exception");
                throw;
            }
        }

        private byte[] Hash(byte[] data)
        {
            using (var hash = IncrementalHash.CreateHash(Algorithm))
            {
                hash.AppendData(data);
                return hash.GetHashAndReset();
            }
        }

        /// <summary>
        /// This maps the SDK enum to the platform algorithm name. A declared member not listed here
        /// falls back to SHA-256.
        /// </summary>
        private static HashAlgorithmName ConvertToHashAlgorithmName(HashAlgorithms algorithm)
        {
            switch (algorithm)
            {
                case HashAlgorithms.Md5:
                    return HashAlgorithmName.MD5;

                case HashAlgorithms.Sha1:
                    return HashAlgorithmName.SHA1;

                case HashAlgorithms.Sha384:
                    return HashAlgorithmName.SHA384;

                case HashAlgorithms.Sha512:
                    return HashAlgorithmName.SHA512;

                default:
                    return HashAlgorithmName.SHA256;
            }
        }
    }
}
