/*
 * Newtonsoft.Json mapping of remote-access status fields, each kept as plain string text from
 * snake_case JSON keys.
 */
using Newtonsoft.Json;

namespace C2CClientModule.DTOs
{
    class RAS
    {
        [JsonProperty("network_status")]
        public string NetworkStatus { get; set; }
        [JsonProperty("remote_status")]
        public string RemoteStatus { get; set; }
        [JsonProperty("remote_trigger")]
        public string RemoteTrigger { get; set; }
        [JsonProperty("mps_hostname")]
        public string MpsHostname { get; set; }
    }
}
