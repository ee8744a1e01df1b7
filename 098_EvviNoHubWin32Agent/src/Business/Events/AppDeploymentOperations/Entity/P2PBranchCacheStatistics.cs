namespace EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.Entity
{
    using Newtonsoft.Json;

    /// <summary>
    /// P2P Branch Cache Statistics
    /// </summary>
    public class P2PBranchCacheStatistics
    {
        /// <summary>
        /// Gets or sets the blob uuid for the app.
        /// </summary>
        [JsonProperty("blob_uuid")]
        public string BlobUuid { get; set; }

        /// <summary>
        /// Gets or sets the Enablement status flag for P2PBranchCache. 
        /// </summary>
        [JsonProperty("enablement_status")]
        public int Enabled { get; set; }

        /// <summary>
        /// Gets or sets the number of bytes received from the cache.
        /// </summary>
        [JsonProperty("bytes_from_cache")]
        public long BytesFromCache { get; set; }

        /// <summary>
        /// Gets or sets the number of bytes received from the server.
        /// </summary>
        [JsonProperty("bytes_from_server")]
        public long BytesFromServer { get; set; }

        /// <summary>
        /// Gets or sets the Archived or hosted metadata source location buffered into the branch cache.
        /// </summary>
        [JsonProperty("origin_source_type")]
        public int OriginSourceTypes { get; set; }
    }
}
