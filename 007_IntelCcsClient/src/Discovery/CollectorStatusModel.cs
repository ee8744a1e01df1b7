using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Intel.Ccs.Client.Discovery
{
    internal class CollectorStatusModel
    {
        /// <summary>
        /// Json property set by the Collector.
        /// Stores the information of the Collector.
        /// </summary>
        [JsonPropertyName("_status")]
        public Status Status { get; set; }
    }
    
    internal class Status
    {
        /// <summary>
        /// Json property set by the Collector.
        /// In case of an error, set by the Collector, stores the information about it.
        /// </summary>
        [JsonPropertyName("collector")]
        public List<Collector> Collector { get; set; }
    }

    internal class Collector
    {
        /// <summary>
        /// Json property set by the Collector.
        /// In case of an error, stores its code value.
        /// </summary>
        [JsonPropertyName("code")]
        public int Code { get; set; }
    
        /// <summary>
        /// Json property set by the Collector.
        /// In case of an error, stores its description summary.
        /// </summary>
        [JsonPropertyName("summary")]
        public string Summary { get; set; }
    
        /// <summary>
        /// Json property set by the Collector.
        /// In case of an error, stores its type.
        /// </summary>
        [JsonPropertyName("type")]
        public string Type { get; set; }
    }
}
