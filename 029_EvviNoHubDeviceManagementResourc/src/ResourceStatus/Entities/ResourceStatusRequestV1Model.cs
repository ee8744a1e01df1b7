/*
 * Defines the JSON body of a version-one resource status: type, resource UUID, action, status and
 * name, under snake_case property names.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace EvviNo.Hub.DeviceManagementResources.ResourceStatus.Entities
{
    public class ResourceStatusRequestV1Model
    {
        /// <summary>
        /// StringEnumConverter writes enum member names rather than numbers, so renaming a member
        /// changes the value sent.
        /// </summary>
        [JsonProperty("type")]
        [JsonConverter(typeof(StringEnumConverter))]
        public SupportedResourceType Type { get; set; }

        [JsonProperty("resource_uuid")]
        public Guid ResourceUuid { get; set; }

        [JsonProperty("action")]
        [JsonConverter(typeof(StringEnumConverter))]
        public ResourceActionType Action { get; set; }

        [JsonProperty("status")]
        [JsonConverter(typeof(StringEnumConverter))]
        public ResourceActionStatus ResourceActionStatus { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
