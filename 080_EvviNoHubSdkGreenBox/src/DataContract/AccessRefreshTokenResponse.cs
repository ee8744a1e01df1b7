using Newtonsoft.Json;

namespace EvviNo.Hub.Sdk.GreenBox.DataContract
{
    /// <summary>
    /// RefreshTokenServiceResponse
    /// </summary>
    public class AccessRefreshTokenResponse
    {
        /// <summary>
        /// Bearer Token
        /// </summary>
        [JsonProperty(PropertyName = "access_token")]
        public string AccessToken { get; set; }

        /// <summary>
        /// Time in Seconds
        /// </summary>
        [JsonProperty(PropertyName = "expires_in")]
        public int ExpiresIn { get; set; }

        /// <summary>
        /// Refresh Token
        /// </summary>
        [JsonProperty(PropertyName = "refresh_token")]
        public string RefreshToken { get; set; }

        /// <summary>
        /// Token Type
        /// </summary>
        [JsonProperty(PropertyName = "token_type")]
        public string TokenType { get; set; }
    }
}
