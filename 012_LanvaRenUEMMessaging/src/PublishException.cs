using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.Messaging
{
    /// <summary>
    /// Thrown when there was a problem with publishing a message.
    /// </summary>
    [Serializable]
    public sealed class PublishException : Exception
    {
        /// <summary>
        /// Creates a new instance of the <see cref="PublishException"/> class.
        /// </summary>
        /// <param name="messageType">Type of the message which failed publishing.</param>
        /// <param name="inner">The original exception which occurred.</param>
        public PublishException(Type messageType, Exception inner) : base($"Error while publishing message of type '{messageType.FullName}'.", inner)
        {
            // Stores the Type object itself, not its name, so handlers can inspect the failing
            // message type; the full name also appears in the exception message. Because of this,
            // messageType must not be null: FullName is read in the base call first and would
            // throw.
            Data["message_type"] = messageType;
        }

        /// <summary>Initializes a new instance of the <see cref="PublishException" /> class with serialized data.</summary>
        /// <param name="info">The <see cref="SerializationInfo" /> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext" /> that contains contextual information about the source or destination.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="info" /> is <see langword="null" />.</exception>
        [ExcludeFromCodeCoverage]
        private PublishException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
