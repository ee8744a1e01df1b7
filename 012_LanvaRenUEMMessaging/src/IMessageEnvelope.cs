using System;
using System.Collections.Generic;

namespace LanvaRen.UEM.Messaging
{
    /// <summary>
    /// Message envelope for sending message with headers and designated partition key
    /// </summary>
    /// <typeparam name="TKey"> Partition key type</typeparam>
    /// <typeparam name="TMessage"> Message type</typeparam>
    public interface IMessageEnvelope<TKey, TMessage>
    {
        /// <summary>
        /// Designated partition key
        /// </summary>
        TKey PartitionKey { get; set; }
        /// <summary>
        /// Message value
        /// </summary>
        TMessage Value { get; set; }
        /// <summary>
        /// Timestamp for when the message was created.
        /// </summary>
        DateTimeOffset Timestamp { get; set; }
        /// <summary>
        /// message headers
        /// </summary>
        /// <returns>Key value pairs in enumerator</returns>
        IEnumerable<KeyValuePair<string, object>> GetHeaders();
    }
}
