using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.Printers.ZebraPrinter
{
    /// <summary>
    /// Payload of WebLink interrogators.
    /// </summary>
    [DataContract]
    public class WebLinkPayload
    {
        /// <summary>
        /// Gets or sets the Internet location (base URL) for managing the printer.
        /// </summary>
        [DataMember(Name = "weblink.ip.conn1.location", EmitDefaultValue = false)]
        [JsonPropertyName("weblink.ip.conn1.location")]
        public string IpConn1Location { get; set; }

        /// <summary>
        /// Gets or sets the Internet address of the web proxy.
        /// </summary>
        [DataMember(Name = "weblink.ip.conn1.proxy", EmitDefaultValue = false)]
        [JsonPropertyName("weblink.ip.conn1.proxy")]
        public string IpConn1Proxy { get; set; }

        /// <summary>
        /// Gets or sets the switch to enable/disable authentication for the managed print service connection.
        /// </summary>
        [DataMember(Name = "weblink.ip.conn1.authentication.entries", EmitDefaultValue = false)]
        [JsonPropertyName("weblink.ip.conn1.authentication.entries")]
        public string IpConn1AuthenticationEntries { get; set; }

        /// <summary>
        /// Gets or sets the Internet location (base URL) for the Apply configuration location.
        /// </summary>
        [DataMember(Name = "weblink.ip.conn2.location", EmitDefaultValue = false)]
        [JsonPropertyName("weblink.ip.conn2.location")]
        public string IpConn2Location { get; set; }

        /// <summary>
        /// Gets or sets the Internet address of the web proxy.
        /// </summary>
        [DataMember(Name = "weblink.ip.conn2.proxy", EmitDefaultValue = false)]
        [JsonPropertyName("weblink.ip.conn2.proxy")]
        public string IpConn2Proxy { get; set; }

        /// <summary>
        /// Gets or sets the switch to enable/disable authentication for the managed print service connection.
        /// </summary>
        [DataMember(Name = "weblink.ip.conn2.authentication.entries", EmitDefaultValue = false)]
        [JsonPropertyName("weblink.ip.conn2.authentication.entries")]
        public string IpConn2AuthenticationEntries { get; set; }
    }
}
