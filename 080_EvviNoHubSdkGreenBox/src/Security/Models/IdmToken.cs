/*
 * Holds the stored IdM token as it is read from and written to JSON. ExpiresOn is SavedTime plus
 * ExpiresIn seconds, so 10:00:00 plus 3600 gives 11:00:00. SavedTime has no JSON attribute but is
 * public, so it is serialized under its own name and survives a store-and-reload. A newly built
 * instance takes the local DateTime.Now at construction instead.
 */
using Newtonsoft.Json;

namespace EvviNo.Hub.Sdk.GreenBox.Security.Models;
public class IdmToken
{
    [JsonProperty(PropertyName = "access_token")]
    public string AccessToken { get; set; } = string.Empty;

    [JsonProperty(PropertyName = "expires_in")]
    public int ExpiresIn { get; set; }

    public DateTime ExpiresOn => SavedTime.AddSeconds(ExpiresIn);

    [JsonProperty(PropertyName = "id_token")]
    public string IdToken { get; set; } = string.Empty;

    [JsonProperty(PropertyName = "refresh_token")]
    public string RefreshToken { get; set; } = string.Empty;

    public DateTime SavedTime { get; set; } = DateTime.Now;

    [JsonProperty(PropertyName = "scope")]
    public string Scope { get; set; } = string.Empty;

    [JsonProperty(PropertyName = "token_type")]
    public string TokenType { get; set; } = string.Empty;
}
