namespace EvviNo.Hub.Sdk.Exceptions
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// This class is a missing delegating handler exception.
    /// </summary>
    [Serializable]
    [ExcludeFromCodeCoverage]
    public class MissingDelegatingHandlerException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MissingDelegatingHandlerException"/> class.
        /// </summary>
        public MissingDelegatingHandlerException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MissingDelegatingHandlerException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public MissingDelegatingHandlerException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MissingDelegatingHandlerException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public MissingDelegatingHandlerException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        #region Serialization

        /// <summary>
        /// Initializes a new instance of the <see cref="MissingDelegatingHandlerException"/> class.
        /// </summary>
        /// <param name="info">The paramater info.</param>
        /// <param name="context">The streaming context.</param>
        protected MissingDelegatingHandlerException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        #endregion
    }
}
