using System;
using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.DeclarativeManagement;

/// <summary>
/// A resource that a declaration or inline entity refers to, named by its UUID.
/// </summary>
[Serializable]
public class ReferencedEntity
{
    [JsonProperty("resource_uuid")]
    [JsonPropertyName("resource_uuid")]
    public Guid ResourceUuid { get; set; }
}
