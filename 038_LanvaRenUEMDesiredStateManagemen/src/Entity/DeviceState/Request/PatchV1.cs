/*
 * Describes a patch for one device as a list of operations, each with an op name, a path and an
 * untyped value, serialized by System.Text.Json. Because Value is an object, its JSON shape
 * follows the runtime type of whatever is assigned.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState.Request
{
    public sealed class PatchV1
    {
        [JsonPropertyName( "device_uuid" )]
        public Guid DeviceUuid { get; set; }

        [JsonPropertyName( "operations" )]
        public List<PatchOperationV1> Operations { get; set; }
        public sealed class PatchOperationV1
        {
            [JsonPropertyName( "op" )]
            public string Op { get; set; }
            [JsonPropertyName( "path" )]
            public string Path { get; set; }
            [JsonPropertyName( "value" )]
            public object Value { get; set; }
        }
    }
}
