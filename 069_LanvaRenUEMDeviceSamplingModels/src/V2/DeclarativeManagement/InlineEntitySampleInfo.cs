using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Extensions.Json;
using FluentValidation;
using Newtonsoft.Json;
using JsonConverterAttribute = System.Text.Json.Serialization.JsonConverterAttribute;
using JsonIgnoreAttribute = System.Text.Json.Serialization.JsonIgnoreAttribute;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.DeclarativeManagement;

/// <summary>
/// Installation state of one entity delivered inline with a declarative profile.
/// </summary>
[Serializable]
public class InlineEntitySampleInfo
{
    [JsonProperty("resource_uuid")]
    [JsonPropertyName("resource_uuid")]
    public Guid ResourceUuid { get; set; }

    [JsonProperty("version")]
    [JsonPropertyName("version")]
    [JsonConverter(typeof(NumberConverter<int>))]
    public int Version { get; set; }

    [JsonProperty("installation_status")]
    [JsonPropertyName("installation_status")]
    public InstallationStatus? InstallationStatus { get; set; }

    /// <summary>
    /// The entity's declaration type as the device reports it.
    /// </summary>
    [JsonProperty("type")]
    [JsonPropertyName("type")]
    public string Type { get; set; }

    [JsonProperty("active")]
    [JsonPropertyName("active")]
    [JsonConverter(typeof(BooleanConverter<bool>))]
    public bool IsActive { get; set; }

    [JsonProperty("error_details")]
    [JsonPropertyName("error_details")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public List<ErrorAttributes> ErrorDetails { get; set; }

    [JsonProperty("references")]
    [JsonPropertyName("references")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public List<ReferencedEntity> References { get; set; }

    /// <summary>
    /// Same rules as an asset sample: the entity must be named and versioned, and a status, when
    /// present, must be a defined member.
    /// </summary>
    internal sealed class Validator : AbstractValidator<InlineEntitySampleInfo>
    {
        private Validator()
        {
            RuleFor(s => s.ResourceUuid).NotEmpty().WithName(nameof(ResourceUuid));
            RuleFor(s => s.Version).NotEmpty().WithName(nameof(Version));
            RuleFor(s => s.InstallationStatus).IsInEnum().WithName(nameof(InstallationStatus));
        }

        internal static Validator Instance { get; } = new();
    }
}
