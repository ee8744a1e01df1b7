using LanvaRen.UEM.Extensions.Json;
using FluentValidation;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json.Serialization;
using LanvaRen.UEM.DeviceSampling.Models.Utilities;
using LanvaRen.UEM.DeviceSampling.Models.V2.DeclarativeManagement;
using JsonConverterAttribute = System.Text.Json.Serialization.JsonConverterAttribute;
using JsonIgnoreAttribute = System.Text.Json.Serialization.JsonIgnoreAttribute;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.Asset;

/// <summary>
/// Represents a list of Asset samples along with their Device/User/Baseline information.
/// Upon collection, all the samples are sent to Service>ReceiveSinglePayload() 
/// </summary>
[Serializable]
public class AssetListSampleV2 : InterrogatorTypedSample
{
    /// <summary>
    /// Gets or sets the UUID of the targeted resource.
    /// </summary>
    [JsonProperty("resource_uuid")]
    [JsonPropertyName("resource_uuid")]
    public Guid ResourceUuid { get; set; }

    /// <summary>
    /// Gets or sets resource name if present for the resource of this sample
    /// </summary>
    [JsonProperty("resource_name")]
    [JsonPropertyName("resource_name")]
    public string? ResourceName { get; set; }

    /// <summary>
    /// Gets or sets a boolean indicating success or failure of installation sample data. <c>true</c> indicates success; <c>false</c> indicates failure
    /// </summary>
    [Obsolete("Use Installation Status field")]
    public SampleEntityStatus Status { get; set; }

    /// <summary>
    /// Gets or sets the installation status of the asset.
    /// </summary>
    [JsonProperty("installation_status")]
    [JsonPropertyName("installation_status")]
    public InstallationStatus? InstallationStatus { get; set; }

    /// <summary>
    /// Gets or sets the version of the resource associated with the sample.
    /// </summary>
    [JsonProperty("resource_version")]
    [JsonPropertyName("resource_version")]
    [JsonConverter(typeof(NumberConverter<int>))]
    public int ResourceVersion { get; set; }

    /// <summary>
    /// Gets or sets whether the resource is installed by MDM or DDM.
    /// </summary>
    [JsonProperty("management_type")]
    [JsonPropertyName("management_type")]
    public ManagementType ManagementType { get; set; }

    /// <summary>
    /// Gets or sets whether the resource is active on the device or not 
    /// </summary>
    [JsonProperty("active")]
    [JsonPropertyName("active")]
    [JsonConverter(typeof(BooleanConverter<bool>))]
    public bool IsActive { get; set; }

    /// <summary>
    /// Gets or sets error details for failure installation sample payload.
    /// Only received in case of FAILED installation status.
    /// </summary>
    [JsonProperty("error_details")]
    [JsonPropertyName("error_details")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public List<ErrorAttributes>? ErrorDetails { get; set; }

    /// <summary>
    /// Gets or sets the asset context to identify whether the asset scope is device wise or user wise
    /// </summary>
    [JsonProperty("asset_context")]
    [JsonPropertyName("asset_context")]
    public AssetContext AssetContext { get; set; }

    /// <summary>
    /// Gets or sets the reason field to capture error message in case of FAILED installation status
    /// </summary>
    [JsonProperty("reason")]
    [JsonPropertyName("reason")]
    public string? Reason { get; set; }

    /// <summary>
    /// Gets or sets installation token with the sample.
    /// </summary>
    [JsonProperty("installation_token")]
    [JsonPropertyName("installation_token")]
    public string? InstallationToken { get; set; } 

    /// <summary>
    /// InterrogatorSample entity is an array of samples and is not directly uploaded to cloud to be saved as a database entity. Sample upload is handled
    /// by the Service>ReceiveSinglePayload() method. Hence, we don't need this property for this sampleType. We are rewriting the base property that.
    /// </summary>
    public override SampleTypes SampleType => SampleTypes.Unknown;

    /// <inheritdoc />
    public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
    {
        // The order of these appends fixes the hash input, so reordering changes every computed
        // hash. Unlike AssetListSample, Reason comes after AssetContext here, and
        // InstallationToken is included.
        stringBuilder.Append(ResourceUuid);
        stringBuilder.Append(ResourceVersion);
        // A nullable enum prints as an empty string when unset, so "no status" and a missing field
        // hash the same way.
        stringBuilder.Append(InstallationStatus.ToString());
        // A bool appends as "True" or "False", so the hash depends on .NET's bool formatting.
        stringBuilder.Append(IsActive);
        stringBuilder.Append(ResourceName);
        stringBuilder.Append(AssetContext);
        stringBuilder.Append(Reason);
        stringBuilder.Append(InstallationToken);

        // A null list and an empty list add nothing, so they give the same hash.
        if (ErrorDetails is {Count: > 0})
        {
            foreach (var errorAttribute in ErrorDetails)
            {
                stringBuilder.Append(errorAttribute.Code);
                stringBuilder.Append(errorAttribute.Description);
            }
        }

        // The result includes whatever the caller already placed in the builder.
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Validator class defining the editing rules of AssetSample
    /// </summary>
    internal sealed class Validator : AbstractValidator<AssetListSampleV2>
    {
        /// <summary>
        /// Constructor of the SmapleCollection validator, defining validation rules for individual properties
        /// </summary>
        private Validator()
        {
            // A null status passes IsInEnum, so the status is optional; only undefined numeric
            // values are rejected.
            RuleFor(s => s.InstallationStatus).IsInEnum().WithName(nameof(InstallationStatus));
            // NotEmpty on a Guid rejects Guid.Empty.
            RuleFor(s => s.ResourceUuid).NotEmpty().WithName(nameof(ResourceUuid));
            // NotEmpty on an int rejects 0, so version 0 is never accepted; negative values still
            // pass.
            RuleFor(s => s.ResourceVersion).NotEmpty().WithName(nameof(ResourceVersion));
            RuleFor(s => s.ManagementType).IsInEnum().WithName(nameof(ManagementType));
            // NotEmpty rejects null, "" and whitespace-only names.
            RuleFor(s => s.ResourceName).NotEmpty().WithName(nameof(ResourceName));
            // Unlike AssetSample, AssetContext is checked here, so a numeric value with no enum
            // member fails validation.
            RuleFor(s => s.AssetContext).IsInEnum().WithName(nameof(AssetContext));
        }

        /// <summary>
        /// Singleton instance of the validator. Accessible from extending classes
        /// </summary>
        internal static Validator Instance { get; } = new();
    }
}
