/*
 * Carries one external ID string read from the externalId key.
 */
using Newtonsoft.Json;
using EvviNo.Hub.Sdk.Http.HttpResource;

namespace EvviNo.Hub.Sdk.GreenBox.DataContract
{
    public class ExternalIdResponse : IHttpResource
    {
        [JsonProperty(PropertyName = "externalId")]
        public string ExternalId { get; set; }
    }
}
