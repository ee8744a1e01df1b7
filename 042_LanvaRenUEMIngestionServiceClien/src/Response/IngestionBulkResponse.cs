using Newtonsoft.Json;
using System.Net;

namespace LanvaRen.UEM.IngestionService.Client.Response
{
    /// <summary>
    /// Object <c>IngestionBulkResponse</c> represents a response to
    /// Ingestion Service bulk requests; holding various result counts,
    /// and http status code.
    /// </summary>
    public sealed class IngestionBulkResponse
    {
        /// <summary>
        /// Total (the sum of Accepted and Failed) items sent as a request
        /// </summary>
        [JsonProperty(PropertyName = "total_count")]
        public int TotalCount { get; internal set; }

        /// <summary>
        /// The number of accepted messages what Ingestion Service has received.
        /// </summary>
        [JsonProperty(PropertyName = "accepted_count")]
        public int AcceptedCount { get; internal set; }

        /// <summary>
        /// A count of failures encountered while processing the messages.
        /// </summary>
        [JsonProperty(PropertyName = "failed_count")]
        public int FailedCount { get; internal set; }

        /// <summary>
        /// Only on status code 207, detailing which specific requests failed
        /// </summary>
        [JsonProperty(PropertyName = "faults")]
        public FaultResponse[] Faults { get; internal set; }

        /// <summary>
        /// The Http status code received
        /// </summary>
        public HttpStatusCode HttpStatusCode { get; internal set; }

        /// <summary>
        /// Only on status code 400, detailing why the request was bad
        /// </summary>
        [JsonProperty(PropertyName = "error")]
        public ErrorResponse Error { get; internal set; }
    }
}
