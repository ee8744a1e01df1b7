using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.Printers.ZebraPrinter
{
    /// <summary>
    /// Payload of Wifi interrogators.
    /// </summary>
    [DataContract]
    public class WifiPayload
    {
        /// <summary>
        /// Gets or sets ESSID of the wireless network to connect to.
        /// </summary>
        [JsonPropertyName("wlan.essid")]
        [DataMember(Name = "wlan.essid")]
        public string WlanEssid { get; set; }

        /// <summary>
        /// Gets or sets value of dhcp enable.
        /// </summary>
        [JsonPropertyName("ip.dhcp.enable")]
        [DataMember(Name = "ip.dhcp.enable")]
        public string IpDhcpEnable { get; set; }

        /// <summary>
        /// Gets or sets the IP address of the active network interface.
        /// </summary>
        [JsonPropertyName("interface.network.active.ip_addr")]
        [DataMember(Name = "interface.network.active.ip_addr")]
        public string InterfaceNetworkActiveIpAddr { get; set; }

        /// <summary>
        /// Gets or sets the protocol of the active network interface.
        /// </summary>
        [JsonPropertyName("interface.network.active.protocol")]
        [DataMember(Name = "interface.network.active.protocol")]
        public string InterfaceNetworkActiveProtocol { get; set; }

        /// <summary>
        /// Gets or sets IP port on which the printer communicates with an external server to allow the use of file systems.
        /// </summary>
        [JsonPropertyName("wlan.ip.port")]
        [DataMember(Name = "wlan.ip.port")]
        public string WlanIpPort { get; set; }

        /// <summary>
        /// Gets or sets the timeout switch that controls the communication timeout parameter.
        /// </summary>
        [JsonPropertyName("wlan.ip.timeout.enable")]
        [DataMember(Name = "wlan.ip.timeout.enable")]
        public string WlanIpTimeoutEnable { get; set; }

        /// <summary>
        /// Gets or sets IP timeout value.
        /// </summary>
        [JsonPropertyName("wlan.ip.timeout.value")]
        [DataMember(Name = "wlan.ip.timeout.value")]
        public string WlanIpTimeoutValue { get; set; }

        /// <summary>
        /// Gets or sets the Alternate Port on which a printer communicates with an external server to receive XML print 
        /// jobs and perform SGD/Set commands.
        /// </summary>
        [JsonPropertyName("wlan.ip.port_alternate")]
        [DataMember(Name = "wlan.ip.port_alternate")]
        public string WlanIpPortAlternate { get; set; }

        /// <summary>
        /// Gets or sets port where printer communicates with an external server to receive XML print jobs and perform SGD/GET and/or SET commands.
        /// </summary>
        [JsonPropertyName("wlan.ip.port_json_config")]
        [DataMember(Name = "wlan.ip.port_json_config")]
        public string WlanIpSgdJsonPort { get; set; }

        /// <summary>
        /// Gets or sets security type of the wireless network to connect to.
        /// </summary>
        [JsonPropertyName("wlan.security")]
        [DataMember(Name = "wlan.security")]
        public string SecurityType { get; set; }

        /// <summary>
        /// Gets or sets userid of the wireless network to connect to.
        /// </summary>
        [JsonPropertyName("wlan.userid")]
        [DataMember(Name = "wlan.userid")]
        public string UserID { get; set; }

        /// <summary>
        /// Gets or sets password of the wireless network to connect to.
        /// </summary>
        [JsonPropertyName("wlan.password")]
        [DataMember(Name = "wlan.password")]
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets identity certificate of the wireless network to connect to.
        /// </summary>
        [JsonPropertyName("wlan.clientcertificate")]
        [DataMember(Name = "wlan.clientcertificate")]
        public string IdentityCertificate { get; set; }

        /// <summary>
        /// Gets or sets root certificate of the wireless network.
        /// </summary>
        [JsonPropertyName("wlan.cacertificate")]
        [DataMember(Name = "wlan.cacertificate")]
        public string RootCertificate { get; set; }

        /// <summary>
        /// Gets or sets print server.
        /// </summary>
        [DataMember(Name = "interface.network.active.printserver", EmitDefaultValue = false)]
        [JsonPropertyName("interface.network.active.printserver")]
        public string InterfaceNetworkActivePrintserver { get; set; }

        /// <summary>
        /// Gets or sets netmask.
        /// </summary>
        [DataMember(Name = "interface.network.active.netmask", EmitDefaultValue = false)]
        [JsonPropertyName("interface.network.active.netmask")]
        public string InterfaceNetworkActiveNetmask { get; set; }

        /// <summary>
        /// Gets or sets gateway.
        /// </summary>
        [DataMember(Name = "interface.network.active.gateway", EmitDefaultValue = false)]
        [JsonPropertyName("interface.network.active.gateway")]
        public string InterfaceNetworkActiveGateway { get; set; }

        /// <summary>
        /// Gets or sets ip server address.
        /// </summary>
        [DataMember(Name = "interface.network.active.server_address", EmitDefaultValue = false)]
        [JsonPropertyName("interface.network.active.server_address")]
        public string InterfaceNetworkActiveServerAddress { get; set; }

        /// <summary>
        /// Gets or sets ip discovery enable.
        /// </summary>
        [DataMember(Name = "ip.discovery.enable", EmitDefaultValue = false)]
        [JsonPropertyName("ip.discovery.enable")]
        public string IpDiscoveryEnable { get; set; }

        /// <summary>
        /// Gets or sets ip discovery port.
        /// </summary>
        [DataMember(Name = "ip.discovery.port", EmitDefaultValue = false)]
        [JsonPropertyName("ip.discovery.port")]
        public string IpDiscoveryPort { get; set; }
    }
}
