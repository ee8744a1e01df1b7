namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Models
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Text;

    using Newtonsoft.Json;

    /// <summary>
    /// Model responsible for jwt decodeing
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class JsonWebToken
    {
        private const char Base64Character62 = '+';
        private const char Base64Character63 = '/';
        private const char Base64PadCharacter = '=';
        private const char Base64UrlCharacter62 = '-';
        private const char Base64UrlCharacter63 = '_';

        /// <summary>
        /// Gets or sets the Auth time.
        /// </summary>
        [JsonProperty("auth_time")]
        public int AuthTime { get; set; }

        /// <summary>
        /// Gets or sets the authURL.
        /// </summary>
        [JsonProperty("iss")]
        public string? AuthUrl { get; set; }

        /// <summary>
        /// Gets or sets the client ID.
        /// </summary>
        [JsonProperty("cid")]
        public string? Cid { get; set; }

        /// <summary>
        /// Gets or sets the ctx items.
        /// </summary>
        [JsonIgnore]
        public List<CtxItem>? CtxItems { get; set; }

        /// <summary>
        /// Gets or sets the device ID.
        /// </summary>
        [JsonProperty("did")]
        public string? DeviceId { get; set; }

        /// <summary>
        /// Gets or sets the Domain.
        /// </summary>
        [JsonProperty("domain")]
        public string? Domain { get; set; }

        /// <summary>
        /// Gets or sets the email.
        /// </summary>
        [JsonProperty("eml")]
        public string? Email { get; set; }

        /// <summary>
        /// Gets or sets the expiration.
        /// </summary>
        [JsonProperty("exp")]
        public int Expiration { get; set; }

        /// <summary>
        /// Gets or sets the IAt.
        /// </summary>
        [JsonProperty("iat")]
        public int Iat { get; set; }

        /// <summary>
        /// Gets or sets the IdP.
        /// </summary>
        [JsonProperty("idp")]
        public string? Idp { get; set; }

        /// <summary>
        /// Gets or sets the JWT token ID.
        /// </summary>
        [JsonProperty("jti")]
        public string? JsonTokenId { get; set; }

        /// <summary>
        /// Gets or sets the OAuth token URL.
        /// </summary>
        [JsonProperty("aud")]
        public string? OAuthTokenUrl { get; set; }

        /// <summary>
        /// Gets or sets the person GAL id.
        /// </summary>
        [JsonProperty("prn")]
        public string? Prn { get; set; }

        /// <summary>
        /// Gets or sets the Prn type.
        /// </summary>
        [JsonProperty("prn_type")]
        public string? PrnType { get; set; }

        /// <summary>
        /// Gets or sets the raw ctx.
        /// </summary>
        [JsonProperty("ctx")]
        public string? RawCtx { get; set; }

        /// <summary>
        /// Gets or sets the person scp.
        /// </summary>
        [JsonProperty("scp")]
        public string? Scp { get; set; }

        /// <summary>
        /// Gets or sets the device subject ID for de-registration.
        /// </summary>
        [JsonProperty("sub")]
        public string? Sub { get; set; }

        /// <summary>
        /// Gets or sets the user ID.
        /// </summary>
        [JsonProperty("user_id")]
        public string? UserId { get; set; }

        /// <summary>
        /// Gets the user name.
        /// </summary>
        [JsonIgnore]
        public string? UserName
        {
            get
            {
                // Takes the text before the first '-' of the device ID, for example "jdoe-1234"
                // gives "jdoe". A null DeviceId gives an empty string.
                return this.DeviceId?.Split('-')[0] ?? string.Empty;
            }
        }

        /// <summary>
        /// Gets or sets the Wid.
        /// </summary>
        [JsonProperty("wid")]
        public string? Wid { get; set; }

        /// <summary>
        /// Method to load suite token
        /// </summary>
        /// <param name="encodedSuiteToken">encoded token passed from helper</param>
        public void Load(string encodedSuiteToken)
        {
            // Only the payload segment is decoded, and the signature is not checked. Bad JSON or a
            // token without a '.' throws.
            var tempToken = JsonConvert.DeserializeObject<JsonWebToken>(this.Decode(encodedSuiteToken));
            // The ctx claim is itself a JSON array inside a string and is parsed in a second pass.
            // A missing ctx leaves CtxItems null.
            tempToken.CtxItems = JsonConvert.DeserializeObject<List<CtxItem>>(tempToken.RawCtx ?? string.Empty);
            // Properties are copied onto this instance so existing references to it see the loaded
            // token.
            this.CloneToken(tempToken);
        }

        private string Base64Decode(string arg)
        {
            byte[] bytes = this.DecodeBytes(arg);
            return Encoding.UTF8.GetString(bytes);
        }

        // Cloning without reflection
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
            var parts = rawToken.Split('.');
            // Throws IndexOutOfRangeException when the token has no '.'.
            var arg = parts[1];
            return this.Base64Decode(arg);
        }

        private byte[] DecodeBytes(string arg)
        {
            StringBuilder stringBuilder = new StringBuilder(arg);
            // Converts base64url to standard base64, because Convert.FromBase64String does not
            // accept '-' or '_'.
            stringBuilder.Replace('-', '+');
            stringBuilder.Replace('_', '/');
            int num = stringBuilder.Length % 4;
            // Restores the padding that JWT strips. A length of 10 gets "==" and 11 gets "=". A
            // remainder of 1 cannot be valid base64, and FromBase64String throws.
            stringBuilder.Append('=', (num == 0) ? 0 : (4 - num));
            return Convert.FromBase64String(stringBuilder.ToString());
        }
    }
}
