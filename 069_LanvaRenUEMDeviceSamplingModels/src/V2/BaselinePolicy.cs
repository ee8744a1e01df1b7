/*
 * Names a non-compliant policy by uuid, with an optional error code, as read into
 * Baseline.NonCompliantPolicies; NumberConverter handles the error code under System.Text.Json.
 */
using Newtonsoft.Json;
using System.Text.Json.Serialization;
using System;
using LanvaRen.UEM.Extensions.Json;
using JsonConverterAttribute = System.Text.Json.Serialization.JsonConverterAttribute;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class BaselinePolicy
    {

        [JsonProperty("uuid")]
        [JsonPropertyName("uuid")]
        public Guid PolicyUUID { get; set; }

        [JsonProperty("errorCode")]
        [JsonPropertyName("errorCode")]
        [JsonConverter(typeof(NumberConverter<int?>))]
        public int? ErrorCode { get; set; }
    }
}
