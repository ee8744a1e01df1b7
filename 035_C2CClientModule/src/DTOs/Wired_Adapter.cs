/*
 * Newtonsoft.Json mapping of a wired adapter's state from snake_case keys, with the same five
 * fields as the wireless adapter type.
 */
using Newtonsoft.Json;

namespace C2CClientModule.DTOs
{
    class Wired_Adapter
    {
        [JsonProperty("is_enable")]
        public bool IsEnable { get; set; }
        [JsonProperty("link_status")]
        public string LinkStatus { get; set; }
        [JsonProperty("dhcp_enabled")]
        public bool DhcpEnabled { get; set; }
        [JsonProperty("dhcp_mode")]
        public string DhcpMode { get; set; }
        [JsonProperty("ip_address")]
        public string IpAddress { get; set; }
    }
}
