using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace EvviNo.Hub.Sdk.Exceptions
{
    using System;

    /// <summary>
    /// This class is a stored data missing encryption key exception.
    /// </summary>
    [Serializable]
    [ExcludeFromCodeCoverage]
    public class StoredDataMissingEncryptionKeyException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StoredDataMissingEncryptionKeyException"/> class.
        /// </summary>
        public StoredDataMissingEncryptionKeyException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StoredDataMissingEncryptionKeyException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public StoredDataMissingEncryptionKeyException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StoredDataMissingEncryptionKeyException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public StoredDataMissingEncryptionKeyException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        #region Serialization

        /// <summary>
        /// Initializes a new instance of the <see cref="StoredDataMissingEncryptionKeyException"/> class.
        /// </summary>
        /// <param name="info">The paramater info.</param>
        /// <param name="context">The streaming context.</param>
        protected StoredDataMissingEncryptionKeyException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        #endregion
    }
}
