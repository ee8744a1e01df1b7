/*
 * One wireless profile bound with System.Text.Json camelCase names, with the authentication and
 * encryption methods held as integer codes. The Required attributes take effect only when
 * DataAnnotations validation is run; the serializer itself does not enforce them.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace C2CClientModule.DTOs
{
    class WifiConfigs
    {
        [Required]
        [JsonPropertyName("profileName")]
        public String ProfileName { get; set; }
        [Required]
        [JsonPropertyName("ssid")]
        public String Ssid { get; set; }
        [Required]
        [JsonPropertyName("priority")]
        public Int32 Priority { get; set; }
        [Required]
        [JsonPropertyName("authenticationMethod")]
        public Int32 AuthenticationMethod { get; set; }
        [Required]
        [JsonPropertyName("encryptionMethod")]
        public Int32 EncryptionMethod { get; set; }
        [Required]
        [JsonPropertyName("ieee8021xProfileName")]
        public String Ieee8021XProfileName { get; set; }
    }
}
