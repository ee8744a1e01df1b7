using Newtonsoft.Json;

namespace EvviNo.Hub.Sdk.GreenBox.DataContract
{
    /// <summary>
    /// Access Refresh Token Request Information
    /// </summary>
    public class AccessRefreshTokenRequest
    {
        /// <summary>
        /// Remote Device Type
        /// </summary>
        [JsonProperty(PropertyName = "deviceType")]
        public string DeviceType { get; set; }

        /// <summary>
        /// Remote Device UDID
        /// </summary>
        [JsonProperty(PropertyName = "deviceUdid")]
        public string DeviceUdid { get; set; }

        /// <summary>
        /// Refresh Token
        /// </summary>
        [JsonProperty(PropertyName = "token")]
        public string Token { get; set; }
    }
}
