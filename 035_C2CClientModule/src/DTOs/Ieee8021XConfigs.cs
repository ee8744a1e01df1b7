/*
 * IEEE 802.1X profile data whose keys are set with System.Text.Json's JsonPropertyName, unlike the
 * Newtonsoft attributes on the sibling DTOs. Every property carries the DataAnnotations Required
 * attribute, which takes effect only when a validator checks the object.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace C2CClientModule.DTOs
{
    internal class Ieee8021XConfigs
    {
        [Required]
        [JsonPropertyName("profileName")]
        public string Ieee8021XProfileName { get; set; }

        [Required]
        [JsonPropertyName("username")]
        public string Username { get; set; }

        /// <summary>
        /// As a non-nullable int this always satisfies Required, including when the value is zero.
        /// </summary>
        [Required]
        [JsonPropertyName("authenticationProtocol")]
        public int AuthenticationProtocol { get; set; }

        [Required]
        [JsonPropertyName("clientCert")]
        public string ClientCert { get; set; }

        [Required]
        [JsonPropertyName("caCert")]
        public string CaCert { get; set; }

        [Required]
        [JsonPropertyName("privateKey")]
        public string PrivateKey { get; set; }
    }

}
