/*
 * Describes one rejected item in a validation response. It holds the request item's Guid, a
 * message, a numeric error code and the resource's alternate identifiers, each mapped to a
 * snake_case JSON key.
 */
using Newtonsoft.Json;
using System;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.ResourceValidation
{
    public class ResourceValidationFault
    {
        [JsonProperty("request_item")]
        public Guid RequestItem { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("error_code")]
        public int ErrorCode { get; set; }

        [JsonProperty("resource_alternate_identifiers")]
        public ResourceAlternateIdentifiers ResourceAlternateIdentifiers { get; set; }
    }
}
