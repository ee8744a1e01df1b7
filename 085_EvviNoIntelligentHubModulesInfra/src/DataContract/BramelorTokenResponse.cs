/*
 * Reply holding a token string plus an error code and message, with the JSON keys code and message
 * mapping to ErrorCode and ErrorMessage.
 */
using Newtonsoft.Json;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract
{
    public class BramelorTokenResponse
    {
        [JsonProperty(PropertyName = "bramelorToken")]
        public string BramelorToken { get; set; }

        [JsonProperty(PropertyName = "code")]
        public string ErrorCode { get; set; }

        [JsonProperty(PropertyName = "message")]
        public string ErrorMessage { get; set; }
    }
}
