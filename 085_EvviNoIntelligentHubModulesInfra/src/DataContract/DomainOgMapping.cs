/*
 * Maps the JSON items array onto ChildOg entries, each with a group id, an API key and a domain.
 */
using Newtonsoft.Json;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract
{
    public class DomainOgMapping
    {
        [JsonProperty("items")]
        public ChildOg[] ChildOg { get; set; }
    }

    public class ChildOg
    {
        [JsonProperty("groupId")] 
        public string GroupId { get; set; }

        [JsonProperty("apiKey")]
        public string ApiKey { get; set; }

        [JsonProperty("awDomain")]
        public string AwDomain { get; set; }
    }
}
