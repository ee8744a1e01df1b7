using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.Messaging
{
    /// <summary>
    /// Thrown when there was a problem with serializing a message.
    /// </summary>
    [Serializable]
    public sealed class JsonSerializerException : Exception
    {
        /// <summary>
        /// Creates a new instance of the <see cref="JsonSerializerException"/> class.
        /// </summary>
        /// <param name="message">The message indicating serialization error details.</param>
        /// <param name="inner">The original serialization exception.</param>
        public JsonSerializerException(string message, Exception inner) : base($"Error while deserializing message : {message}", inner)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="JsonSerializerException" /> class with serialized data.</summary>
        /// <param name="info">The <see cref="SerializationInfo" /> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext" /> that contains contextual information about the source or destination.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="info" /> is <see langword="null" />.</exception>
        [ExcludeFromCodeCoverage]
        private JsonSerializerException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
