/*
 * Holds a resource's identifier and version as strings, which Newtonsoft.Json maps to the keys
 * resource_identifier and resource_version.
 */
using Newtonsoft.Json;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.ResourceValidation
{
    public class ResourceAlternateIdentifiers
    {
        [JsonProperty("resource_identifier")]
        public string ResourceIdentifier { get; set; }

        [JsonProperty("resource_version")]
        public string ResourceVersion { get; set; }
    }
}
