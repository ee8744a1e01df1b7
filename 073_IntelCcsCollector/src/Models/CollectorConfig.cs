/*
 * Holds collector configuration: optional revision and version numbers, name-keyed switches,
 * lists, provider parameters and an IpfConfig block.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Intel.Ccs.Collector.Utils;

namespace Intel.Ccs.Collector.Models {
    /// <summary>
    /// Newtonsoft reads and writes this whole type through CustomJsonConverter, and the nullable
    /// numbers stay null, not 0, when absent.
    /// </summary>
    [JsonConverter(typeof(CustomJsonConverter))]
    public class CollectorConfig {
        public int? Rev { get; set; }
        public int? Ver { get; set; }
        public Dictionary<string, bool> Blocks { get; set; }
        public Dictionary<string, bool> EnableSettings { get; set; }
        public Dictionary<string, Dictionary<string, object>> ProviderParameters { get; set; }
        public Dictionary<string, List<string>> FieldBlocks { get; set; }
        public Dictionary<string, List<string>> StatusBlocks { get; set; }
        public Dictionary<string, List<string>> Manufactures { get; set; }
        public Dictionary<string, string> Namespaces { get; set; }
        public IpfConfig IpfConfig { get; set; }
    }
}
