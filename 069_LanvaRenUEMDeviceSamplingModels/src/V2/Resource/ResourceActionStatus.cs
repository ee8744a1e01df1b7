/*
 * Resource action outcomes, written to JSON by member name. Numbering starts at 1, so FAILED is 2,
 * HELD is 3, and 0 has no name.
 */
using System;
using System.Text.Json.Serialization;
using System.Xml.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.Resource
{
    [Serializable]
    [JsonConverter(typeof(JsonStringEnumConverter<ResourceActionStatus>))]
    public enum ResourceActionStatus
    {
        COMPLETED = 1,
        FAILED,
        HELD
    }
}
