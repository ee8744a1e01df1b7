/*
 * Maps the snake_case schema_type, schema_revision and body JSON fields onto IpfConfig, with a
 * nested Body holding module names and a namespace.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Intel.Ccs.Collector.Models {
    public class IpfConfig {
        [JsonProperty("schema_type")]
        public string SchemaType { get; set; }

        [JsonProperty("schema_revision")]
        public int SchemaRevision { get; set; }

        [JsonProperty("body")]
        public Body Body { get; set; }
    }

    public class Body {
        [JsonProperty("modules")]
        public List<string> Modules { get; set; }

        [JsonProperty("namespace")]
        public Namespace Namespace { get; set; }
    }
}
