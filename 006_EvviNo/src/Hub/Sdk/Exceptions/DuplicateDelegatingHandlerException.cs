namespace EvviNo.Hub.Sdk.Exceptions
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// This class is a duplicate delegating handler exception.
    /// </summary>
    [Serializable]
    [ExcludeFromCodeCoverage]
    public class DuplicateDelegatingHandlerException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DuplicateDelegatingHandlerException"/> class.
        /// </summary>
        public DuplicateDelegatingHandlerException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DuplicateDelegatingHandlerException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public DuplicateDelegatingHandlerException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DuplicateDelegatingHandlerException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public DuplicateDelegatingHandlerException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        #region Serialization

        /// <summary>
        /// Initializes a new instance of the <see cref="DuplicateDelegatingHandlerException"/> class.
        /// </summary>
        /// <param name="info">The paramater info.</param>
        /// <param name="context">The streaming context.</param>
        protected DuplicateDelegatingHandlerException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        #endregion
    }
}
