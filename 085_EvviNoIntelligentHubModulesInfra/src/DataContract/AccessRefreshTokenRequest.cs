using Newtonsoft.Json;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract
{
    /// <summary>
    /// This class represents the API request model for refresh token operation
    /// </summary>
    public class AccessRefreshTokenRequest
    {
        /// <summary>
        /// Gets or sets the device type
        /// </summary>
        [JsonProperty(PropertyName = "deviceType")]
        public string DeviceType { get; set; }

        /// <summary>
        /// Gets or sets the device UDID
        /// </summary>
        [JsonProperty(PropertyName = "deviceUdid")]
        public string DeviceUdid { get; set; }
        
        /// <summary>
        /// Gets or sets the reference token
        /// </summary>
        [JsonProperty(PropertyName = "token")]
        public string Token { get; set; }
    }
}
