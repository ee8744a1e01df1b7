/*
 * Body of a device checkout request serialized with Newtonsoft; each property goes under a key of
 * the same spelling, including the lower-case c of "Groupcode".
 */
using Newtonsoft.Json;

// ReSharper disable once CheckNamespace
namespace VELVEREN.Win32.Agent.Entity.AgentAuthentication
{
    public class DeviceCheckoutRequest
    {
        [JsonProperty("DeviceIdentifier")]
        public string DeviceIdentifier { get; set; }

        [JsonProperty("DeviceType")]
        public int DeviceType { get; set; }

        [JsonProperty("Groupcode")]
        public string Groupcode { get; set; }

        [JsonProperty("AuthenticationGroup")]
        public string AuthenticationGroup { get; set; }
        
        [JsonProperty("BundleId")]
        public string BundleId { get; set; }
                
        /// <summary>
        /// UserSid and UserGuid are plain strings, so no format is checked when the request is
        /// built.
        /// </summary>
        [JsonProperty("UserSid")]
        public string UserSid { get; set; }
        
        [JsonProperty("UserGuid")]
        public string UserGuid { get; set; }

        /// <summary>
        /// No converter attribute is set, so Newtonsoft's default writes this enum as its number.
        /// </summary>
        [JsonProperty("CheckOutAuthMode")]
        public CheckOutAuthenticationMode CheckOutAuthMode { get; set; }

        [JsonProperty("AccessToken")]
        public string AccessToken { get; set; }

        [JsonProperty("ExternalId")]
        public string ExternalId { get; set; }

        [JsonProperty("AppType")]
        public int AppType { get; set; }

        [JsonProperty("Username")]
        public string Username { get; set; }

        [JsonProperty("Password")]
        public string Password { get; set; }
    }
}
