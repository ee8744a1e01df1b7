using System;
using System.Text;
using System.Text.Json.Serialization;
using FluentValidation;
using Newtonsoft.Json;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.DeclarativeManagement;

/// <summary>
/// The current value of one status item the server subscribed to on an Apple device. It travels
/// inside SelectiveSample wrappers, so it has no sample type of its own.
/// </summary>
[Serializable]
public class SubscribedStatusItemSample : InterrogatorTypedSample
{
    /// <summary>
    /// Name of the status item, for example "device.operating-system.version".
    /// </summary>
    [JsonProperty("status_item")]
    [JsonPropertyName("status_item")]
    public string StatusItem { get; set; }

    /// <summary>
    /// The reported value as text.
    /// </summary>
    [JsonProperty("value")]
    [JsonPropertyName("value")]
    public string Value { get; set; }

    public override SampleTypes SampleType => SampleTypes.Unknown;

    public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
    {
        stringBuilder.Append(StatusItem);
        stringBuilder.Append(Value);
        return stringBuilder.ToString();
    }

    internal sealed class Validator : AbstractValidator<SubscribedStatusItemSample>
    {
        private Validator()
        {
            RuleFor(s => s.StatusItem).NotEmpty().WithName(nameof(StatusItem));
        }

        internal static Validator Instance { get; } = new();
    }
}
