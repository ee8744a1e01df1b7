/*
 * Resource action kinds, written to JSON by member name. INSTALL is 1 and REMOVE follows as 2, so
 * default 0 has no name.
 */
using System;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.Resource
{
    [Serializable]
    [JsonConverter(typeof(JsonStringEnumConverter<ResourceActionType>))]
    public enum ResourceActionType
    {
        INSTALL = 1,
        REMOVE
    }
}
