using System.Collections.Generic;
using Newtonsoft.Json;

namespace Intel.Ccs.Collector.Models {
    /// <summary>
    /// The namespace tree of the IpfConfig body: a root container, its children and their child
    /// providers. The JSON names are set explicitly for Newtonsoft.
    /// </summary>
    public class Namespace {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("class")]
        public string Class { get; set; }

        [JsonProperty("children")]
        public List<Children> Children { get; set; }
    }

    /// <summary>
    /// One child of the namespace root, with its own children.
    /// </summary>
    public class Children {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("class")]
        public string Class { get; set; }

        [JsonProperty("children")]
        public List<Child> Child { get; set; }
    }

    /// <summary>
    /// A leaf of the namespace tree.
    /// </summary>
    public class Child {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("class")]
        public string Class { get; set; }
    }
}
