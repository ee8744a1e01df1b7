/*
 * Immutable token result holding the access token and its lifetime in seconds under their JSON
 * names, plus an error flag with no JSON name.
 */
using System.Text.Json.Serialization;

namespace Intel.Ccs.Client.OAuth
{
    internal class TokenResponse
    {
        [JsonPropertyName("access_token")]
        public string AccessToken { get; }
        
        [JsonPropertyName("expires_in")]
        public int ExpiresIn { get; }

        /// <summary>
        /// AuthenticationClient sets this to true for a non-success status.
        /// </summary>
        public bool IsError { get; }

        public TokenResponse(
            string accessToken,
            int expiresIn,
            bool isError)
        {
            AccessToken = accessToken;
            ExpiresIn = expiresIn;
            IsError = isError;
        }
    }
}
