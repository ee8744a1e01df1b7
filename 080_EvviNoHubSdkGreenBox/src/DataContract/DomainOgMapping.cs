/*
 * Reads an items array of child entries, each with a group ID, an API key and a domain. ChildOg
 * does not implement IHttpResource, unlike its container.
 */
using Newtonsoft.Json;
using EvviNo.Hub.Sdk.Http.HttpResource;

namespace EvviNo.Hub.Sdk.GreenBox.DataContract
{
    public class DomainOgMapping : IHttpResource
    {
        /// <summary>
        /// Stays null when the items key is absent.
        /// </summary>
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
