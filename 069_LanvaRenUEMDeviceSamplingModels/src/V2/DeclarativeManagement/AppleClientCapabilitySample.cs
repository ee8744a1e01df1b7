using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json.Serialization;
using FluentValidation;
using Newtonsoft.Json;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.DeclarativeManagement;

/// <summary>
/// What the declarative management client of an Apple device supports. It travels inside
/// SelectiveSample wrappers, so it has no sample type of its own.
/// </summary>
[Serializable]
public class AppleClientCapabilitySample : InterrogatorTypedSample
{
    [JsonProperty("supported_versions")]
    [JsonPropertyName("supported_versions")]
    public List<string> SupportedVersions { get; set; }

    /// <summary>
    /// Declaration types the client accepts.
    /// </summary>
    [JsonProperty("supported_declarations")]
    [JsonPropertyName("supported_declarations")]
    public List<string> SupportedDeclarations { get; set; }

    /// <summary>
    /// Status items the client can report.
    /// </summary>
    [JsonProperty("supported_status_items")]
    [JsonPropertyName("supported_status_items")]
    public List<string> SupportedStatusItems { get; set; }

    public override SampleTypes SampleType => SampleTypes.Unknown;

    public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
    {
        AppendAll(stringBuilder, SupportedVersions);
        AppendAll(stringBuilder, SupportedDeclarations);
        AppendAll(stringBuilder, SupportedStatusItems);
        return stringBuilder.ToString();
    }

    private static void AppendAll(StringBuilder stringBuilder, List<string> values)
    {
        if (values != null)
        {
            foreach (var value in values)
            {
                stringBuilder.Append(value);
            }
        }
    }

    internal sealed class Validator : AbstractValidator<AppleClientCapabilitySample>
    {
        private Validator()
        {
            RuleFor(s => s.SupportedVersions).NotEmpty().WithName(nameof(SupportedVersions));
        }

        internal static Validator Instance { get; } = new();
    }
}
