/*
 * Describes one resource to validate. It holds the resource type as a string under the JSON key
 * type, the resource UUID and its alternate identifiers.
 */
using Newtonsoft.Json;
using System;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.ResourceValidation
{
    public class ResourceValidationRequest
    {
        [JsonProperty("type")]
        public string ResourceType { get; set; }

        [JsonProperty("resource_uuid")]
        public Guid ResourceUuid { get; set; }
        [JsonProperty("resource_alternate_identifiers")]
        public ResourceAlternateIdentifiers ResourceAlternateIdentifiers { get; set; }
    }
}
