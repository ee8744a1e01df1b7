using LanvaRen.UEM.DeviceSampling.Models.PropertyValidators;
using LanvaRen.UEM.DeviceSampling.Models.Utilities;
using FluentValidation;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.Asset;

/// <summary>
/// Represents a list of Asset samples along with their Device/User/Baseline information.
/// Upon collection, all the samples are sent to Service&gt;ReceiveSinglePayload() 
/// </summary>
[Serializable]
public class AssetListSample : InterrogatorTypedSample
{
    /// <summary>
    /// Gets or sets the list of collected assets.
    /// </summary>
    [JsonProperty("assets")]
    [JsonPropertyName("assets")]
    public List<AssetSample> Assets { get; set; }

    /// <summary>
    /// AssetTypeSample is an array of samples and is not directly uploaded to cloud to be saved as a database entity. Sample upload is handled
    /// by the Service&gt;ReceiveSinglePayload() method. Hence, we don't need this property for this sampleType. We are rewriting the base property that.
    /// </summary>
    public override SampleTypes SampleType => SampleTypes.Unknown;

    /// <inheritdoc />
    public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
    {
        // A null or empty list appends nothing, so the hash input is whatever the caller already
        // put in the builder.
        if (Assets?.Count > 0)
        {
            // Assets are appended in list order, so the same assets in a different order give a
            // different hash string.
            foreach (var sampleType in Assets)
            {
                AppendAssetAttributeValues(stringBuilder, sampleType);
            }
        }

        // The whole builder is returned, including any text the caller appended before this call.
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Values are concatenated with no separator, so the order of these appends is part of the hash
    /// input and must stay fixed.
    /// </summary>
    private void AppendAssetAttributeValues(StringBuilder stringBuilder, AssetSample assetSample)
    {
        stringBuilder.Append(assetSample.ResourceUuid);
        stringBuilder.Append(assetSample.ResourceVersion);
#pragma warning disable CS0618
        // The obsolete-member warning is suppressed here around an InstallationStatus read; a null
        // status appends an empty string.
        stringBuilder.Append(assetSample.InstallationStatus.ToString());
#pragma warning restore CS0618
        stringBuilder.Append(assetSample.IsActive);
        stringBuilder.Append(assetSample.ResourceName);
        stringBuilder.Append(assetSample.Reason);
        stringBuilder.Append(assetSample.AssetContext);

        // Error details are optional; when present, each entry adds its code and then its
        // description, in list order.
        if (assetSample.ErrorDetails != null && assetSample.ErrorDetails.Count > 0)
        {
            foreach (var sampleType in assetSample.ErrorDetails)
            {
                stringBuilder.Append(sampleType.Code);
                stringBuilder.Append(sampleType.Description);
            }
        }
    }
    /// <summary>
    /// Validator class defining the editing rules of AssetSample
    /// </summary>
    internal sealed class Validator : AbstractValidator<AssetListSample>
    {
        /// <summary>
        /// Constructor of the SmapleCollection validator, defining validation rules for individual properties
        /// </summary>
        private Validator()
        {
            // Each asset is checked with the single-asset rules only when the list is non-null; a
            // null list passes, and an empty list has nothing to check.
            DefaultValidatorOptions.When(RuleForEach(s => s.Assets).SetValidator(AssetSample.Validator.Instance), s => s.Assets != null);
        }

        /// <summary>
        /// Singleton instance of the validator. Accessible from extending classes
        /// </summary>
        internal static Validator Instance { get; } = new();
    }
}
