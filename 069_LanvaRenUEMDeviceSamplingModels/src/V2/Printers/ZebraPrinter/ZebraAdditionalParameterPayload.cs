using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.Printers.ZebraPrinter
{
    /// <summary>
    /// Additional parameter payload class.
    /// </summary>
    [DataContract]
    public class ZebraAdditionalParameterPayload
    {
        /// <summary>
        /// Gets or sets mac address.
        /// </summary>
        [JsonPropertyName("interface.network.active.mac_addr")]
        [DataMember(Name = "interface.network.active.mac_addr", EmitDefaultValue = false)]
        public string MacAddress { get; set; }

        /// <summary>
        /// Gets or sets network adapter.
        /// </summary>
        [JsonPropertyName("ip.active_network")]
        [DataMember(Name = "ip.active_network", EmitDefaultValue = false)]
        public string NetworkAdapter { get; set; }
    }
}
