namespace VELVEREN.Win32.Utilities.HashValidator
{
    using System;
    using System.Security.Cryptography;
    using System.Text;

    using VELVEREN.Win32.Utilities.Wrapper.Abstract;

    using Microsoft.Extensions.Logging;

    using EvviNo.Hub.Logging;

    using ILogger = Microsoft.Extensions.Logging.ILogger;

    /// <summary>
    /// A utility for validating hashes of files.
    /// </summary>
    public class HashValidator : IHashValidator
    {
        /// <summary>
        /// The file system wrapper.
        /// </summary>
        private readonly IFileSystemWrapper fileSystemWrapper;

        /// <summary>
        /// The logger instance
        /// </summary>
        private readonly Microsoft.Extensions.Logging.ILogger<HashValidator> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="HashValidator"/> class.
        /// </summary>
        /// <param name="fileSystemWrapper">The file system.</param>
        public HashValidator(IFileSystemWrapper fileSystemWrapper) : this(fileSystemWrapper, Log.CreateLogger<HashValidator>())
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="HashValidator"/> class.
        /// </summary>
        /// <param name="fileSystemWrapper">The file system.</param>
        /// <param name="logger">The Logger</param>
        public HashValidator(IFileSystemWrapper fileSystemWrapper, Microsoft.Extensions.Logging.ILogger<HashValidator> logger)
        {
            this.fileSystemWrapper = fileSystemWrapper;
            this.logger = logger;
        }

        /// <summary>
        /// Performs a hash validation for the specified file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="hashType">The hash type.</param>
        /// <param name="hash">The hash.</param>
        /// <returns>
        ///   <c>true</c> if the hash is a match; otherwise, <c>false</c>.
        /// </returns>
        public bool Validate(string fileName, Core.Model.HashAlgorithm hashType, string hash)
        {
            try
            {
                var content = this.fileSystemWrapper.ReadAllBytes(fileName);
                var hashValue = GenerateHash(hashType, content);
                this.logger.LogDebug("Validates the hash of the file");
                
                // Compare the hex strings in a case insensitive fashion
                if (StringComparer.OrdinalIgnoreCase.Compare(hashValue, hash) != 0)
                {
                    this.logger.LogWarning("Hash does not match with the file {fileName}", fileName);
                    return false;
                }
            }
            catch (Exception exception)
            {
                this.logger.LogError("Failed to validate the hash of zip file {fileName}", fileName);
                this.logger.LogError("{Exception}", exception);
                return false;
            }

            return true;
        }

        public bool ValidateBytes(byte[] hashContent, Core.Model.HashAlgorithm hashAlgorithmType, string hash)
        {
            try
            {
                var hashValue = GenerateHash(hashAlgorithmType, hashContent);
                if (string.IsNullOrEmpty(hashValue))
                {
                    return false;
                }
                // Compare the hex strings in a case insensitive fashion
                if (StringComparer.OrdinalIgnoreCase.Compare(hashValue, hash) != 0)
                {
                    this.logger.LogError("Hash does not match with the given bytes ");
                    return false;
                }
            }
            catch (Exception exception)
            {
                this.logger.LogError("Failed to validate the hash of byte {Exception}", exception);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Generate the hash  for the given type and content.
        /// </summary>
        /// <param name="hashAlgorithmType">The hash algorithm type.</param>
        /// <param name="content">The content.</param>
        /// <returns> Hash of the content provided. </returns>
        /// <exception cref="System.NotSupportedException"></exception>
        public string GenerateHash(Core.Model.HashAlgorithm hashAlgorithmType, byte[] content)
        {
            // Compute the hash according to specified hashType for the content
            var hashAlgorithm = GetHashAlgorithmByType(hashAlgorithmType);
            if (hashAlgorithm == null)
            {
                this.logger.LogDebug("Hash Algorithm type does not exist");
                return string.Empty;
            }
            using (hashAlgorithm)
            {
                return this.ToHexString(hashAlgorithm.ComputeHash(content));
            }
        }

        /// <summary>
        /// To Hexa decimal string representation of bytes.
        /// </summary>
        /// <param name="bytes">The byte array.</param>
        /// <returns>Hexa decimal string.</returns>
        private string ToHexString(byte[] bytes)
        {
            if (bytes == null)
            {
                this.logger.LogError("Byte array is null");
                return string.Empty;
            }

            if (bytes.Length == 0)
            {
                this.logger.LogError("Byte array is empty");
                return string.Empty;
            }
            
            // Convert the hash to a hex string according to the standard at https://en.wikipedia.org/wiki/Hexadecimal
            var builder = new StringBuilder();
            for (int i = 0; i < bytes.Length; i++)
            {
                builder.Append(bytes[i].ToString("x2"));
            }
            return builder.ToString();
        }

        /// <summary>
        /// Gets the Hash Algorithm by type
        /// </summary>
        /// <param name="hashAlgorithmType">The hash algorithm type.</param>
        /// <returns>Hash Algorithm object</returns>
        private System.Security.Cryptography.HashAlgorithm GetHashAlgorithmByType(Core.Model.HashAlgorithm hashAlgorithmType)
        {
            System.Security.Cryptography.HashAlgorithm hashAlgorithm = null;
            switch (hashAlgorithmType)
            {
                case Core.Model.HashAlgorithm.MD5:
                    throw new NotSupportedException($"{hashAlgorithmType} is not FIPS compliant.");
                case Core.Model.HashAlgorithm.Sha256:
                    hashAlgorithm = SHA256.Create();
                    break;
                case Core.Model.HashAlgorithm.Sha1:
                default:
                    break;
            }
            return hashAlgorithm;
        }        
    }
}
