using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.Messaging
{
    /// <summary>
    /// Thrown when there was a problem with subscribing a message.
    /// </summary>
    [Serializable]
    public sealed class SubscribeException : Exception
    {
        /// <summary>
        /// Creates a new instance of the <see cref="SubscribeException"/> class.
        /// </summary>
        /// <param name="messageType">Type of the message which failed publishing.</param>
        /// <param name="message">The payload message receiving which an error occurred.</param>
        /// <param name="messageKey">The message key received from Kafka.</param>
        /// <param name="messageValue">The message value received from Kafka.</param>
        /// <param name="reason">The reason due to which message subscription to payload failed</param>
        /// <param name="inner">The original exception which occurred.</param>
        /// <param name="topic">The message topic received from Kafka</param>
        /// <param name="partition">The message partition received from Kafka</param>
        /// <param name="offset">The message offset received from Kafka</param>
        public SubscribeException(Type messageType, string message, byte[] messageKey, byte[] messageValue, string reason, Exception inner, string topic, int partition, long offset)
            : this(messageType, message, messageKey, messageValue, reason, inner)
        {
            // Topic, partition and offset are added after the chained constructors have filled the
            // key, value, reason, type and payload entries, so this overload carries all eight
            // Data keys.
            Data["message_topic"] = topic;
            Data["message_partition"] = partition;
            Data["message_offset"] = offset;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="SubscribeException"/> class.
        /// </summary>
        /// <param name="messageType">Type of the message which failed publishing.</param>
        /// <param name="message">The payload message receiving which an error occurred.</param>
        /// <param name="messageKey">The message key received from Kafka.</param>
        /// <param name="messageValue">The message value received from Kafka.</param>
        /// <param name="reason">The reason due to which message subscription to payload failed</param>
        /// <param name="inner">The original exception which occurred.</param>
        public SubscribeException(Type messageType, string message, byte[] messageKey, byte[] messageValue, string reason, Exception inner)
            : this(messageType, message, inner)
        {
            // Raw key and value byte arrays are stored as given, letting a handler inspect or
            // replay the undecodable record; either may be null.
            Data["message_key"] = messageKey;
            Data["message_value"] = messageValue;
            Data["failure_reason"] = reason;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="SubscribeException"/> class.
        /// </summary>
        /// <param name="messageType">Type of the message which failed publishing.</param>
        /// <param name="message">The payload message receiving which an error occurred.</param>
        /// <param name="inner">The original exception which occurred.</param>
        public SubscribeException(Type messageType, string message, Exception inner) : base($"Error while receiving message of type '{messageType.FullName}'.", inner)
        {
            // The exception message names only the type; the payload text goes into Data under
            // "message" rather than into Message. messageType must not be null because FullName is
            // read in the base call.
            Data["message_type"] = messageType;
            Data["message"] = message;
        }

        /// <summary>Initializes a new instance of the <see cref="SubscribeException" /> class with serialized data.</summary>
        /// <param name="info">The <see cref="SerializationInfo" /> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext" /> that contains contextual information about the source or destination.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="info" /> is <see langword="null" />.</exception>
        [ExcludeFromCodeCoverage]
        private SubscribeException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
