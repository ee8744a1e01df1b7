/*
 * Carries a token string plus an error code and message. Each value is bound by JsonProperty to a
 * JSON key that differs from its C# name.
 */
using Newtonsoft.Json;
using EvviNo.Hub.Sdk.Http.HttpResource;

namespace EvviNo.Hub.Sdk.GreenBox.DataContract
{
    public class BramelorTokenResponse : IHttpResource
    {
        [JsonProperty(PropertyName = "bramelorToken")]
        public string BramelorToken { get; set; }
        
        /// <summary>
        /// Read from the key "code", not from a key named ErrorCode.
        /// </summary>
        [JsonProperty(PropertyName = "code")]
        public string ErrorCode { get; set; }

        [JsonProperty(PropertyName = "message")]
        public string ErrorMessage { get; set; }
    }
}
