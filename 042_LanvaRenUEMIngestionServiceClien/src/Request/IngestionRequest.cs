using System;
using System.Text;
using System.Text.Json;

namespace LanvaRen.UEM.IngestionService.Client.Request
{
    /// <summary>
    /// Batches requests made to the Ingestion Service
    /// </summary>
    /// <typeparam name="TMessage"></typeparam>
    public sealed class IngestionBulkRequest<TMessage>
    {
        /// <summary>
        /// Represents a list of <see cref="IngestionMessage{TMessage}"/>
        /// </summary>
        public IngestionMessage<TMessage>[] Items { get; }

        /// <summary>
        /// Holds the access_token used for authentication.
        /// MUST obtain access token from API manager
        /// </summary>
        public string AccessToken { get; }

        /// <summary>
        /// Used to store the REST endpoint path.  This will be LEGACY routed per the spec.
        /// </summary>
        public string Endpoint { get; }

        /// <summary>
        /// A tracking ID this request.
        /// </summary>
        public string CorrelationId { get; }

        /// <summary>
        /// Constructor <see cref="IngestionBulkRequest{TMessage}"/> to batch requests to Ingestion Service
        /// </summary>
        /// <param name="items"></param>
        /// <param name="accessToken"></param>
        /// <param name="endpoint"></param>
        /// <param name="correlationId"></param>
        public IngestionBulkRequest(IngestionMessage<TMessage>[] items, string accessToken, string endpoint, string correlationId)
        {
            // Values are stored without checks; PostBulkAsync validates them before sending.
            Items = items;
            AccessToken = accessToken;
            Endpoint = endpoint;
            CorrelationId = correlationId;
        }
    }

    /// <summary>
    /// Represents an individual event in the Ingestion Service
    /// </summary>
    /// <typeparam name="TMessage"></typeparam>
    public sealed class IngestionMessage<TMessage>
    {
        /// <summary>
        /// A routing key for the event. 
        /// If not provided, the server will partition the events based on the internal key.
        /// </summary>
        public string PartitionKey { get; }

        /// <summary>
        /// The data converted to Json --> to byte array that represents the event.
        /// If no paylaod is provided will send empty byte array.
        /// </summary>
        public byte[] Payload { get; }

        /// <summary>
        /// A tracking ID for this event.
        /// </summary>
        public Guid CorrelationId { get; }

        /// <summary>
        /// Constructor <see cref="IngestionMessage{TMessage}"/> to send events to Ingestion service
        /// </summary>
        /// <param name="partitionKey"></param>
        /// <param name="payload"></param>
        /// <param name="correlationId"></param>
        public IngestionMessage(string partitionKey, TMessage payload, Guid correlationId)
        {
            // A null partition key is kept as null and serialized as such.
            PartitionKey = partitionKey;
            // The payload is turned into JSON bytes once, here, with System.Text.Json, so its
            // naming follows that serializer's defaults rather than the snake case used for the
            // outer request. A null payload becomes a zero length array, not a null field.
            Payload = payload != null ? Encoding.UTF8.GetBytes(JsonSerializer.Serialize(payload)) : Array.Empty<byte>();
            CorrelationId = correlationId;
        }
    }
}
