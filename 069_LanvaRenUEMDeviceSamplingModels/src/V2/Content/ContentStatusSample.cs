using System;
using System.Text;
using System.Text.Json.Serialization;
using LanvaRen.UEM.DeviceSampling.Models.PropertyValidators;
using FluentValidation;
using Newtonsoft.Json;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.Content;

/// <summary>
/// Status of one content item on the device. It travels inside SelectiveSample wrappers, so it
/// has no sample type of its own.
/// </summary>
[Serializable]
public class ContentStatusSample : InterrogatorTypedSample
{
    [JsonProperty("content_uuid")]
    [JsonPropertyName("content_uuid")]
    public Guid ContentUuid { get; set; }

    [JsonProperty("version_uuid")]
    [JsonPropertyName("version_uuid")]
    public Guid VersionUuid { get; set; }

    [JsonProperty("status")]
    [JsonPropertyName("status")]
    public ContentStatus Status { get; set; }

    [JsonProperty("last_viewed_at")]
    [JsonPropertyName("last_viewed_at")]
    public DateTimeOffset? LastViewedAt { get; set; }

    [JsonProperty("acknowledged_at")]
    [JsonPropertyName("acknowledged_at")]
    public DateTimeOffset? AcknowledgedAt { get; set; }

    public override SampleTypes SampleType => SampleTypes.Unknown;

    public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
    {
        stringBuilder.Append(ContentUuid);
        stringBuilder.Append(VersionUuid);
        stringBuilder.Append(Status);
        stringBuilder.Append(LastViewedAt);
        stringBuilder.Append(AcknowledgedAt);
        return stringBuilder.ToString();
    }

    /// <summary>
    /// The content must be named, the status defined, and neither time may lie in the future.
    /// </summary>
    internal sealed class Validator : AbstractValidator<ContentStatusSample>
    {
        private Validator()
        {
            RuleFor(s => s.ContentUuid).NotEmpty().WithName(nameof(ContentUuid));
            RuleFor(s => s.Status).IsInEnum().WithName(nameof(Status));
            RuleFor(s => s.LastViewedAt).SetValidator(new DateTimeBufferValidator(nameof(LastViewedAt)));
            RuleFor(s => s.AcknowledgedAt).SetValidator(new DateTimeBufferValidator(nameof(AcknowledgedAt)));
        }

        internal static Validator Instance { get; } = new();
    }
}
