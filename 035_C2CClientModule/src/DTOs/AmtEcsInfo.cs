using Newtonsoft.Json;

namespace C2CClientModule.DTOs
{

    /// <summary>
    /// Represents the main structure for Intel ECS detailed info.
    /// </summary>
    public class AmtEcsInfo
    {
        /// <summary>
        /// Gets or sets the Intel ECS Server details.
        /// </summary>
        [JsonProperty("Intel ECS Server")]
        public string IntelEcsServer { get; set; }

        /// <summary>
        /// Gets or sets the AMT information.
        /// </summary>
        [JsonProperty("AMT")]
        public Info Info { get; set; }
    }

    /// <summary>
    /// Represents information about a specific device or component.
    /// </summary>
    public class Info
    {
        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        [JsonProperty("Version")]
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets the build.
        /// </summary>
        [JsonProperty("Build")]
        public string Build { get; set; }

        /// <summary>
        /// Gets or sets the product SKU.
        /// </summary>
        [JsonProperty("Product SKU")]
        public string ProductSku { get; set; }

        /// <summary>
        /// Gets or sets the features.
        /// </summary>
        [JsonProperty("Features")]
        public string Features { get; set; }

        /// <summary>
        /// Gets or sets the AMT Universally Unique Identifier (UUID).
        /// </summary>
        [JsonProperty("AMT UUID")]
        public string Uuid { get; set; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        [JsonProperty("Status")]
        public string Status { get; set; }

        /// <summary>
        /// Gets or sets the connection type.
        /// </summary>
        [JsonProperty("Connection")]
        public string Connection { get; set; }

        /// <summary>
        /// Gets or sets the RAS trigger.
        /// </summary>
        [JsonProperty("RAS Trigger")]
        public string RasTrigger { get; set; }

        /// <summary>
        /// Gets or sets the DNS suffix.
        /// </summary>
        [JsonProperty("DNS Suffix")]
        public string DnsSuffix { get; set; }

        /// <summary>
        /// Gets or sets the DNS suffix as reported by the operating system (OS).
        /// </summary>
        [JsonProperty("DNS Suffix (OS)")]
        public string DnsSuffixOs { get; set; }

        /// <summary>
        /// Gets or sets the wired adapter.
        /// </summary>
        [JsonProperty("Wired Adapter")]
        public string WiredAdapter { get; set; }

        /// <summary>
        /// Gets or sets the wireless adapter.
        /// </summary>
        [JsonProperty("Wireless Adapter")]
        public string WirelessAdapter { get; set; }
    }
}
