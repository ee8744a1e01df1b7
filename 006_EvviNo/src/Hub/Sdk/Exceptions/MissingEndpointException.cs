namespace EvviNo.Hub.Sdk.Exceptions
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    ///     This class is a missing Endpoint exception.
    /// </summary>
    [Serializable]
    [ExcludeFromCodeCoverage]
    public class MissingEndpointException : Exception
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="MissingEndpointException" /> class.
        /// </summary>
        public MissingEndpointException()
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="MissingEndpointException" /> class.
        /// </summary>
        /// <param name="endpointName">The endpoint name.</param>
        public MissingEndpointException(string endpointName)
            : base("Missing " + endpointName + " endpoint.")
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="MissingEndpointException" /> class.
        /// </summary>
        /// <param name="endpointName">The endpoint name.</param>
        /// <param name="innerException">The inner exception.</param>
        public MissingEndpointException(string endpointName, Exception innerException)
            : base("Missing " + endpointName + " endpoint.", innerException)
        {
        }

        #region Serialization

        /// <summary>
        ///     Initializes a new instance of the <see cref="MissingEndpointException" /> class.
        /// </summary>
        /// <param name="info">The paramater info.</param>
        /// <param name="context">The streaming context.</param>
        protected MissingEndpointException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }

        #endregion
    }
}
