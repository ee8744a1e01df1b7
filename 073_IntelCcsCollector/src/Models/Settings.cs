/*
 * Newtonsoft's Required.Always makes deserialization fail when collector_config is missing or
 * null; AdditionalSettings is marked as System.Text.Json extension data for unmatched members.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Intel.Ccs.Collector.Models {
    public class Settings {
        [JsonProperty("collector_config", Required = Required.Always)]
        public CollectorConfig CollectorConfig { get; set; }

        [System.Text.Json.Serialization.JsonExtensionData]
        public Dictionary<string, object> AdditionalSettings { get; set; }
    }
}
