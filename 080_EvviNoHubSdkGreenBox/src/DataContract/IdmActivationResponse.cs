/*
 * Maps an IDM activation JSON response onto two nullable strings, read by Newtonsoft.Json from
 * client_id and client_secret.
 */
using Newtonsoft.Json;

namespace EvviNo.Hub.Sdk.GreenBox.DataContract
{
    /// <summary>
    /// IDM activation response
    /// </summary>
    public class IdmActivationResponse
    {
        /// <summary>
        /// Stays null when the JSON has no client_id, since the property has no initializer.
        /// </summary>
        [JsonProperty(PropertyName = "client_id")]
        public string? ClientId { get; set; }

        [JsonProperty(PropertyName = "client_secret")]
        public string? ClientSecret { get; set; }
    }
}
