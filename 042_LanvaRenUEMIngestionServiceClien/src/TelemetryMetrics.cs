/*
 * Holds the metric names that IngestionClient publishes: a latency measure for each send attempt,
 * and counters for submitted messages, API calls, and accepted or failed events.
 */
namespace LanvaRen.UEM.IngestionService.Client
{
    /// <summary>
    /// A set of metrics this client library emits
    /// </summary>
    internal static class TelemetryMetrics
    {
        internal static readonly string IngestionApiLatency = "ingestion-client.bulk-ingest-api";

        internal static readonly string IngestionMessageCount = "ingestion-client.bulk-ingest-api.message-count";

        /// <summary>
        /// Incremented once per PostBulkAsync call after retries end, tagged with the final HTTP
        /// status code and the endpoint.
        /// </summary>
        internal static readonly string IngestionApiCount = "ingestion-client.bulk-ingest-api.count";

        internal static readonly string IngestionSuccessCount = "ingestion-client.bulk-ingest-event.success-count";

        internal static readonly string IngestionFailureCount = "ingestion-client.bulk-ingest-event.failure-count";
    }
}
