using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.Printers.ToshibaPrinter
{
    /// <summary>
    /// Represents the payload structure for Toshiba WiFi attributes.
    /// </summary>
    [DataContract]
    public class ToshibaWifiPayload
    {
        /// <summary>
        /// Static IP address
        /// </summary>
        [DataMember(Name = "WLAN.StaticIPAddress")]
        [JsonPropertyName("WLAN.StaticIPAddress")]
        public string StaticIpAddr { get; set; }

        /// <summary>
        /// Port number
        /// </summary>
        [DataMember(Name = "WLAN.PortNumber")]
        [JsonPropertyName("WLAN.PortNumber")]
        public string PortNumber { get; set; }

        /// <summary>
        /// DHCP
        /// </summary>
        [DataMember(Name = "WLAN.DHCP")]
        [JsonPropertyName("WLAN.DHCP")]
        public string DhcpEnable { get; set; }

        /// <summary>
        /// ESSID
        /// </summary>
        [DataMember(Name = "WLAN.ESSID")]
        [JsonPropertyName("WLAN.ESSID")]
        public string WlanEssid { get; set; }
    }
}
