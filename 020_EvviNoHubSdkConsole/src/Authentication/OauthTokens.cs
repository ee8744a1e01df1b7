/*
 * Maps an OAuth token response, with DataMember names binding snake_case keys such as access_token
 * and expires_in. Every value, including expires_in and user_id, is held as a string.
 */
namespace EvviNo.Hub.Sdk.Console.Authentication
{
    using System.Runtime.Serialization;

    [DataContract]
    public class OAuthTokens
    {
        [DataMember(Name = "access_token")]
        public string AccessToken { get; set; }

        [DataMember(Name = "expires_in")]
        public string ExpiresIn { get; set; }

        [DataMember(Name = "refresh_token")]
        public string RefreshToken { get; set; }

        [DataMember(Name = "scope")]
        public string Scope { get; set; }

        [DataMember(Name = "token_type")]
        public string TokenType { get; set; }

        [DataMember(Name = "user_id")]
        public string UserId { get; set; }
    }
}
