namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Security.Models
{
    using System;

    using Newtonsoft.Json;

    /// <summary>
    /// The required credentials in order to retrieve token from IDM
    /// </summary>
    public class IdmToken
    {
        /// <summary>
        /// Gets or sets the access token.
        /// </summary>
        [JsonProperty("access_token")]
        public string AccessToken { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the expires in seconds.
        /// </summary>
        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }

        /// <summary>
        /// Gets the expires date and time.
        /// </summary>
        public DateTime ExpiresOn
        {
            get
            {
                // Expiry is counted from SavedTime, not from the server's issue time. Example:
                // 3600 seconds saved at 10:00 expires at 11:00 local time. SavedTime defaults to
                // construction time, so a freshly deserialized token starts its lifetime when it
                // is read unless SavedTime is also present in the JSON.
                return this.SavedTime.AddSeconds(this.ExpiresIn);
            }
        }

        /// <summary>
        /// Gets or sets the id token.
        /// </summary>
        [JsonProperty("id_token")]
        public string IdToken { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the refresh token.
        /// </summary>
        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the saved time.
        /// </summary>
        public DateTime SavedTime { get; set; } = DateTime.Now;

        /// <summary>
        /// Gets or sets the scope.
        /// </summary>
        [JsonProperty("scope")]
        public string Scope { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the token type.
        /// </summary>
        [JsonProperty("token_type")]
        public string TokenType { get; set; } = string.Empty;
    }
}
