/*
 * Update server sources, written to JSON by member name. UNKNOWN takes 0 implicitly, so an unset
 * value reads as UNKNOWN.
 */
using System;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.SystemUpdates
{
    [Serializable]
    [JsonConverter(typeof(JsonStringEnumConverter<UpdateServer>))]
    public enum UpdateServer
    {
        UNKNOWN,
        WSUS = 1,
        MICROSOFT_UPDATE = 2
    }
}
