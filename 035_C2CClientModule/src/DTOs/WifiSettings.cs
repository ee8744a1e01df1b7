/*
 * Top-level wireless settings, bound with System.Text.Json, holding arrays of Wi-Fi profiles and
 * IEEE 802.1X configurations.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace C2CClientModule.DTOs
{
    class WifiSettings
    {
        [Required]
        [JsonPropertyName("wifiConfigs")]
        public WifiConfigs[] WifiConfigs { get; set; }
        [Required]
        [JsonPropertyName("ieee8021xConfigs")]
        public Ieee8021XConfigs[] Ieee8021XConfigs { get; set; }
    }
}
