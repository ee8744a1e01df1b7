/*
 * Newtonsoft-mapped reply for one resource: its uuid, a threshold count, an action value and
 * alternate identifiers, each read from a snake_case JSON property.
 */
using System;
using Newtonsoft.Json;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.ResourceValidation
{
    
    public class ResourceValidationResponse
    {
       
        [JsonProperty("resource_uuid")]
        public Guid ResourceUuid { get; set; }

       
        /// <summary>
        /// Non-nullable int, so a missing threshold_count reads as 0.
        /// </summary>
        [JsonProperty("threshold_count")]
        public int ThresholdCount { get; set; }

       
        [JsonProperty("action")]
        public ResourceValidationAction Action { get; set; }
        
        
        [JsonProperty("resource_alternate_identifiers")]
        public ResourceAlternateIdentifiers ResourceAlternateIdentifiers { get; set; }
    }
}
