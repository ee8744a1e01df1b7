/*
 * Pairs a baseline's uuid and version with its installation and compliance details, as one item of
 * BaselineV2Sample.Baselines. Either detail is null when its key is missing, and BaselineV2Sample
 * then skips it.
 */
using System;
using Newtonsoft.Json;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class BaselineModel
    {
        [JsonProperty("uuid")]
        [JsonPropertyName("uuid")]
        public Guid Uuid { get; set; }

        [JsonProperty("version")]
        [JsonPropertyName("version")]
        public int Version { get; set; }

        [JsonProperty("installation")]
        [JsonPropertyName("installation")]
        public BaselineInstallationDetail Installation { get; set; }

        [JsonProperty("compliance")]
        [JsonPropertyName("compliance")]
        public BaselineComplianceDetail Compliance { get; set; }
    }
}
