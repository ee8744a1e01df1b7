/*
 * Fills a token object from the payload of a dot-separated token string. Load takes the second
 * segment, turns base64url into standard base64 and pads it, and decodes the UTF-8 JSON into a
 * temporary instance. It then parses that instance's ctx string as a JSON array of CtxItem and
 * copies every field onto the current instance. Only the payload segment is read; the first and
 * third segments are ignored.
 */
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace EvviNo.Hub.Sdk.GreenBox.Models;

[ExcludeFromCodeCoverage]
public class JsonWebToken
{
    /// <summary>
    /// Standard base64 uses + and / where base64url uses - and _; the padding character is =.
    /// </summary>
    private const char Base64Character62 = '+';

    private const char Base64Character63 = '/';

    private const char Base64PadCharacter = '=';

    private const char Base64UrlCharacter62 = '-';

    private const char Base64UrlCharacter63 = '_';

    [JsonProperty(PropertyName = "auth_time")]
    public int AuthTime { get; set; }

    [JsonProperty(PropertyName = "iss")]
    public string AuthUrl { get; set; }

    [JsonProperty(PropertyName = "cid")]
    public string Cid { get; set; }

    /// <summary>
    /// The JSON serializer ignores this property; only Load fills it, by parsing RawCtx.
    /// </summary>
    [JsonIgnore]
    public List<CtxItem> CtxItems
    {
        get; set;
    }

    [JsonProperty(PropertyName = "did")]
    public string DeviceId { get; set; }

    [JsonProperty(PropertyName = "domain")]
    public string Domain { get; set; }

    [JsonProperty(PropertyName = "eml")]
    public string Email { get; set; }

    [JsonProperty(PropertyName = "exp")]
    public int Expiration { get; set; }

    [JsonProperty(PropertyName = "iat")]
    public int Iat { get; set; }

    [JsonProperty(PropertyName = "idp")]
    public string Idp { get; set; }

    [JsonProperty(PropertyName = "jti")]
    public string JsonTokenId { get; set; }

    [JsonProperty(PropertyName = "aud")]
    public string OAuthTokenUrl { get; set; }

    [JsonProperty(PropertyName = "prn")]
    public string Prn { get; set; }

    [JsonProperty(PropertyName = "prn_type")]
    public string PrnType { get; set; }

    [JsonProperty(PropertyName = "ctx")]
    public string RawCtx { get; set; }

    [JsonProperty(PropertyName = "scp")]
    public string Scp { get; set; }

    [JsonProperty(PropertyName = "sub")]
    public string Sub { get; set; }

    [JsonProperty(PropertyName = "user_id")]
    public string UserId { get; set; }

    /// <summary>
    /// Takes the text before the first '-' in DeviceId, so "abc-123" gives "abc". An id with no
    /// dash is returned whole, and a null DeviceId gives an empty string.
    /// </summary>
    [JsonIgnore]
    public string UserName => DeviceId?.Split('-')[0] ?? string.Empty;

    [JsonProperty(PropertyName = "wid")]
    public string Wid { get; set; }

    public void Load(string encodedSuiteToken)
    {
        string rawSuiteToken = Decode(encodedSuiteToken);
        var tempToken = JsonConvert.DeserializeObject<JsonWebToken>(rawSuiteToken);
        // A missing ctx is passed as an empty string, because DeserializeObject throws on a null
        // string.
        tempToken.CtxItems = JsonConvert.DeserializeObject<List<CtxItem>>(tempToken.RawCtx ?? string.Empty);
        // Copying onto this instance lets callers keep their existing reference to it.
        CloneToken(tempToken);
    }

    private string Base64Decode(string arg)
    {
        return Encoding.UTF8.GetString(DecodeBytes(arg));
    }

    /// <summary>
    /// Copies all nineteen settable properties, including both CtxItems and RawCtx. A property
    /// added to the class must also be added here, or Load drops it.
    /// </summary>
    private void CloneToken(JsonWebToken tempToken)
    {
        this.AuthTime = tempToken.AuthTime;
        this.AuthUrl = tempToken.AuthUrl;
        this.Cid = tempToken.Cid;
        this.CtxItems = tempToken.CtxItems;
        this.DeviceId = tempToken.DeviceId;
        this.Domain = tempToken.Domain;
        this.Email = tempToken.Email;
        this.Expiration = tempToken.Expiration;
        this.Iat = tempToken.Iat;
        this.Idp = tempToken.Idp;
        this.JsonTokenId = tempToken.JsonTokenId;
        this.OAuthTokenUrl = tempToken.OAuthTokenUrl;
        this.Prn = tempToken.Prn;
        this.PrnType = tempToken.PrnType;
        this.RawCtx = tempToken.RawCtx;
        this.Scp = tempToken.Scp;
        this.Sub = tempToken.Sub;
        this.UserId = tempToken.UserId;
        this.Wid = tempToken.Wid;
    }

    private string Decode(string rawToken)
    {
        string[] jwtParts = rawToken.Split('.');
        // Index 1 is the payload; a string with no '.' throws IndexOutOfRangeException here.
        string encodedPayload = jwtParts[1];
        return Base64Decode(encodedPayload);
    }

    private byte[] DecodeBytes(string arg)
    {
        var buffer = new StringBuilder(arg);

        // 62nd char of encoding
        buffer.Replace(Base64UrlCharacter62, Base64Character62);

        // 63rd char of encoding
        buffer.Replace(Base64UrlCharacter63, Base64Character63);

        // Pad with trailing '='s
        int mod = buffer.Length % 4;
        // Pads the length to a multiple of four: a length of 10 leaves 2 and gets "==", while a
        // length of 12 gets none. A remainder of 1 gets three '=', and Convert.FromBase64String
        // then rejects the string with a FormatException.
        buffer.Append(Base64PadCharacter, mod == 0 ? 0 : 4 - mod);

        return Convert.FromBase64String(buffer.ToString());
    }
}
