namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// Represents an Authentication token
    /// </summary>
    public class AuthToken
    {
        /// <summary>
        /// Gets or sets the End User token
        /// </summary>
        [JsonProperty("access_token")]
        public string? AccessToken { get; set; }

        /// <summary>
        /// Gets or sets the token lifetime in seconds
        /// </summary>
        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }

        /// <summary>
        /// Gets or sets the refresh token
        /// </summary>
        [JsonProperty("refresh_token")]
        public string? RefreshToken { get; set; }

        /// <summary>
        /// Gets or sets the id token
        /// </summary>
        [JsonProperty("id_token")]
        public string? TokenId { get; set; }

        /// <summary>
        /// Gets or sets the token type
        /// </summary>
        [JsonProperty("token_type")]
        public string? TokenType { get; set; }
    }
}
