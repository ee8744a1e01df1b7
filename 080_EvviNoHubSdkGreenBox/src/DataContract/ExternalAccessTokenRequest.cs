/*
 * Request body that carries a bundle ID, an external access token and an MDM device ID under
 * camelCase JSON keys.
 */
using Newtonsoft.Json;
using EvviNo.Hub.Sdk.Http.HttpResource;

namespace EvviNo.Hub.Sdk.GreenBox.DataContract
{
    public class ExternalAccessTokenRequest : IHttpResource
    {
        [JsonProperty(PropertyName = "bundleId")]
        public string BundleId { get; set; }

        [JsonProperty(PropertyName = "externalAccessToken")]
        public string ExternalAccessToken { get; set; }

        [JsonProperty(PropertyName = "mdmUdid")]
        public string MdmUdid { get; set; }
    }
}
