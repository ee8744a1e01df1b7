/*
 * One override entry sent in a DsmOverrideRequest. Every field is a string, the resource id
 * included, and metadata carries any extra string pairs.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace EvviNo.Hub.DeviceManagementResources.Entities
{
    public class Override
    {
        [JsonProperty("resource_uuid")]
        public string ResourceUuid { get; set; }
        
        [JsonProperty("resource_type")]
        public string ResourceType { get; set; }
        
        [JsonProperty("source")]
        public string Source { get; set; }
        
        [JsonProperty("action")]
        public string Action { get; set; }

        [JsonProperty("override_type")]
        public string OverrideType { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("target")]
        public string Target { get; set; }

        /// <summary>
        /// Declared as IDictionary, so any dictionary type can be assigned and serialized.
        /// </summary>
        [JsonProperty("metadata")]
        public IDictionary<string, string> MetaData { get; set; }
    }
}
