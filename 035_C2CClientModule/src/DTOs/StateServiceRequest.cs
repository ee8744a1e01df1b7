/*
 * Request body serialized by Newtonsoft.Json with snake_case keys. Its members mirror
 * AmtRpcInfo's, with Source added and Features left out. The ras and adapter members use the RAS,
 * Wired_Adapter and Wireless_Adapter types, not AmtRpcInfo's Ras and adapter classes.
 */
using Newtonsoft.Json;
namespace C2CClientModule.DTOs
{

    internal class StateServiceRequest
    {
        [JsonProperty("source")]
        public string Source { get; set; }

        [JsonProperty("amt")]
        public string Amt { get; set; }

        [JsonProperty("build_number")]
        public string BuildNumber { get; set; }

        [JsonProperty("control_mode")]
        public string ControlMode { get; set; }

        [JsonProperty("dns_suffix")]
        public string DnsSuffix { get; set; }

        [JsonProperty("dns_suffix_os")]
        public string DnsSuffixOs { get; set; }

        [JsonProperty("hostname_os")]
        public string HostnameOs { get; set; }

        [JsonProperty("ras")]
        public RAS Ras { get; set; }

        [JsonProperty("sku")]
        public string Sku { get; set; }

        [JsonProperty("uuid")]
        public string Uuid { get; set; }

        [JsonProperty("wired_adapter")]
        public Wired_Adapter WiredAdapter { get; set; }

        [JsonProperty("wireless_adapter")]
        public Wireless_Adapter WirelessAdapter { get; set; }
    }
}
