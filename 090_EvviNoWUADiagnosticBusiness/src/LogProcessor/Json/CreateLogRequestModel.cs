/*
 * Body of the final log request that asks the server to assemble a finished transaction, with
 * snake_case JSON names. It names the transaction, the zip file, the app bundle id and version,
 * fixed level, source and type labels, and the chunk count.
 */
namespace EvviNo.WUA.Diagnostic.Business.LogProcessor.Json
{
    using System;
    using Newtonsoft.Json;

    public class CreateLogRequestModel
    {
        [JsonProperty("transaction_uuid")]
        public Guid TransactionUuid { get; set; }

        [JsonProperty("filename_with_extension")]
        public string? FilenameWithExtension { get; set; }

        [JsonProperty("app_bundle_id")]
        public string? AppBundleId { get; set; }

        [JsonProperty("app_version")]
        public string? AppVersion { get; set; }

        [JsonProperty("log_level")]
        public string? LogLevel { get; set; }

        [JsonProperty("log_source")]
        public string? LogSource { get; set; }

        [JsonProperty("log_type")]
        public string? LogType { get; set; }

        /// <summary>
        /// Must equal the number of chunks uploaded, which were numbered 1 through this value.
        /// </summary>
        [JsonProperty("total_chunks")]
        public int TotalChunks { get; set; }
    }
}
