/*
 * Maps a token response onto properties by its snake_case JSON names: id_token is read into
 * TokenId, and expires_in is read as a whole int.
 */
using Newtonsoft.Json;

namespace EvviNo.Hub.Sdk.GreenBox.Models;

public class AuthToken
{
    [JsonProperty(PropertyName = "access_token")]
    public string AccessToken { get; set; }

    [JsonProperty(PropertyName = "expires_in")]
    public int ExpiresIn { get; set; }

    [JsonProperty(PropertyName = "refresh_token")]
    public string RefreshToken { get; set; }

    [JsonProperty(PropertyName = "id_token")]
    public string TokenId { get; set; }

    [JsonProperty(PropertyName = "token_type")]
    public string TokenType { get; set; }
}
