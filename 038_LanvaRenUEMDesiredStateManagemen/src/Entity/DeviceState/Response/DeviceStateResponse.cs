/*
 * Holds one page of device state results: the page number, the count on this page, the overall
 * total, the Device items and an is_entity_known flag. Each property carries both a
 * Newtonsoft.Json and a System.Text.Json name attribute, so either serializer reads and writes the
 * same snake_case keys.
 */
using System.Collections.Generic;
using LanvaRen.UEM.SchemaRegistry.V1.Uem;
using Newtonsoft.Json;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState.Response
{
    public class DeviceStateResponse
    {
        [JsonProperty( "page" )]
        [System.Text.Json.Serialization.JsonPropertyNameAttribute( "page" )]
        public int Page { get; set; }

        [JsonProperty( "items_count" )]
        [System.Text.Json.Serialization.JsonPropertyNameAttribute( "items_count" )]
        public int ItemsCount { get; set; }

        [JsonProperty( "total_count" )]
        [System.Text.Json.Serialization.JsonPropertyNameAttribute( "total_count" )]
        public int TotalCount { get; set; }

        [JsonProperty( "items" )]
        [System.Text.Json.Serialization.JsonPropertyNameAttribute( "items" )]
        public IReadOnlyList<Device> Items { get; set; }

        [JsonProperty( "is_entity_known" )]
        [System.Text.Json.Serialization.JsonPropertyNameAttribute( "is_entity_known" )]
        public bool IsEntityKnown { get; set; }
    }
}
