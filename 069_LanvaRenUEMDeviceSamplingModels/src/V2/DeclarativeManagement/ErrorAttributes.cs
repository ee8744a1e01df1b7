using System;
using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.DeclarativeManagement;

/// <summary>
/// One error reported for a failed installation: a code and its description. Both are appended
/// to the owning sample's hash text.
/// </summary>
[Serializable]
public class ErrorAttributes
{
    [JsonProperty("code")]
    [JsonPropertyName("code")]
    public string Code { get; set; }

    [JsonProperty("description")]
    [JsonPropertyName("description")]
    public string Description { get; set; }
}
