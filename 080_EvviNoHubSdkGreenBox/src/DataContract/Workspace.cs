/*
 * Holds the API server URL read from the JSON key apiServerUrl.
 */
using Newtonsoft.Json;

namespace EvviNo.Hub.Sdk.GreenBox.DataContract
{
    public class Workspace
    {
        [JsonProperty(PropertyName = "apiServerUrl")]
        public string ApiServerUrl { get; set; }
    }
}
