using LanvaRen.UEM.DeviceSampling.Models.PropertyValidators;
using LanvaRen.UEM.DeviceSampling.Models.Utilities;
using LanvaRen.UEM.DeviceSampling.Models.V2.DeclarativeManagement;
using LanvaRen.UEM.Extensions.Json;
using FluentValidation;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using JsonConverterAttribute = System.Text.Json.Serialization.JsonConverterAttribute;
using JsonIgnoreAttribute = System.Text.Json.Serialization.JsonIgnoreAttribute;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.Asset;

/// <summary>
/// Represents an individual asset along with their Device/User/Baseline information.
/// </summary>
[Serializable]
public class AssetSample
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
    /// Gets or sets the reason field to capture error message in case of FAILED installation status
    /// </summary>
    [JsonProperty("reason")]
    [JsonPropertyName("reason")]
    public string? Reason { get; set; }

    /// <summary>
    /// Gets or sets error details for failure installation sample payload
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
    public AssetContext AssetContext { get; set; } = AssetContext.Device;

    /// <summary>
    /// Validator class defining the editing rules of AssetSample
    /// </summary>
    internal sealed class Validator : AbstractValidator<AssetSample>
    {
        /// <summary>
        /// Constructor of the SmapleCollection validator, defining validation rules for individual properties
        /// </summary>
        private Validator()
        {
            // A null status passes; only numeric values outside the enum fail.
            RuleFor(s => s.InstallationStatus).IsInEnum().WithName(nameof(InstallationStatus));
            // Rejects Guid.Empty, which is the value when resource_uuid is absent from the
            // payload.
            RuleFor(s => s.ResourceUuid).NotEmpty().WithName(nameof(ResourceUuid));
            // Rejects 0, which is also the default when resource_version is missing.
            RuleFor(s => s.ResourceVersion).NotEmpty().WithName(nameof(ResourceVersion));
            RuleFor(s => s.ManagementType).IsInEnum().WithName(nameof(ManagementType));
            // Rejects null, empty and whitespace-only names. AssetContext is not validated here;
            // it defaults to Device.
            RuleFor(s => s.ResourceName).NotEmpty().WithName(nameof(ResourceName));
        }

        /// <summary>
        /// Singleton instance of the validator. Accessible from extending classes
        /// </summary>
        internal static Validator Instance { get; } = new();
    }
}
