using LanvaRen.UEM.DeviceSampling.Models.PropertyValidators;
using FluentValidation;
using System.Text;
using System;
using Newtonsoft.Json;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Extensions.Json;
using JsonConverterAttribute = System.Text.Json.Serialization.JsonConverterAttribute;
using JsonIgnoreAttribute = System.Text.Json.Serialization.JsonIgnoreAttribute;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.Application;

/// <summary>
/// DTO holding <see cref="ApplicationDeploymentParametersSample"/> inherits from <see cref="BaseSample"/>, provides CRC computation ability
/// </summary>
[Serializable, JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
public sealed class ApplicationDeploymentParametersSample : BaseSample
{
    /// <summary>
    /// This ParameterSample has its own PK ID
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public Guid Uuid { get; set; }

    /// <summary>
    /// Bundle identifier of the app to identify an android vs. an iOS app
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? BundleIdentifier { get; set; }

    /// <summary>
    /// FK UUID of the application
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public Guid ApplicationUuid { get; set; }

    /// <summary>
    /// FK UUID of the application deployment version node that we are describing with the ParameterSample
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public Guid ApplicationDeploymentVersionUuid { get; set; }

    /// <summary>
    /// Get or sets the pre-release version of the application
    /// </summary>
    [JsonConverter(typeof(NumberConverter<int?>))]
    public int? PreReleaseVersion { get; set; }

    /// <summary>
    /// Get or sets the Auto Update Priority for External app 
    /// </summary>
    public AutoUpdatePriorityType? AutoUpdatePriority { get; set; }

    /// <summary>
    /// Get or sets the for SDK Settings Configuration
    /// </summary>
    public Guid SdkSettingsConfigUuid { get; set; }

    /// <summary>
    /// Get or sets the for Settings Configuration
    /// </summary>
    public Guid SettingsConfigUuid { get; set; }

    /// <summary>
    /// Get or sets the for provisioning profile
    /// </summary>
    public Guid ProvisioningProfileUuid { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the application is removed on unenroll
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonConverter(typeof(BooleanConverter<bool?>))]
    public bool? IsRemovedOnUnenroll { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the application has prevented backup
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonConverter(typeof(BooleanConverter<bool?>))]
    public bool? IsBackupPrevented { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the application has enable management
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonConverter(typeof(BooleanConverter<bool?>))]
    public bool? IsManagementAllowed { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the application prevent removal
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonConverter(typeof(BooleanConverter<bool?>))]
    public bool? IsRemovalPrevented { get; set; }

    /// <summary>
    /// Gets or sets the attributes blob ref uuids 
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public Guid? AttributesBlobUuid { get; set; }

    /// <summary>
    /// Gets or sets the configuration blob ref uuids 
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public Guid? ConfigurationBlobUuid { get; set; }

    /// <summary>
    /// Gets or sets the vpn config uuid
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public Guid? VpnConfigUuid { get; set; }

    /// <summary>
    /// Gets or sets the AFW vpn config uuid
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public Guid? AfwVpnConfigUuid { get; set; }

    /// <summary>
    ///  Gets or sets the application version of the application installed 
    /// </summary>
    public string? ApplicationVersion { get; set; }

    /// <summary>
    /// Gets or sets the application policy blob ref uuids 
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public Guid? PolicyBlobUuid { get; set; }

    /// <summary>
    /// Gets or sets the amapi vpn config uuid
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public Guid? AmapiVpnConfigUuid { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the sample is obtained from ApplicationEnricher or Application Manager
    /// </summary>
    public bool IsEnriched { get; set; }

    /// <inheritdoc />
    public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
    {
        // DeptHash writes this sample's values into the builder; the whole builder, including any
        // earlier caller content, is returned.
        DeptHash(this, stringBuilder, null);
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Validator class defining the editing rules of ApplicationDeploymentParametersSample
    /// </summary>
    internal sealed class Validator : AbstractValidator<ApplicationDeploymentParametersSample>
    {
        // Constructor of the Validator, defining validation rules for individual properties
        private Validator()
        {
            // NotNull before NotEmpty means a null bundle identifier reports a not-null failure as
            // well. NotEmpty alone already rejects null, "" and whitespace.
            RuleFor(s => s.BundleIdentifier).NotNull().NotEmpty().WithName(nameof(BundleIdentifier));
            // NotEmpty on a Guid rejects Guid.Empty. The JSON ignore-when-default setting also
            // drops an empty UUID from serialized output, so an omitted value deserializes as
            // empty and fails here.
            RuleFor(s => s.ApplicationUuid).NotEmpty().WithName(nameof(ApplicationUuid));
            // Same Guid.Empty rule as ApplicationUuid; both foreign keys must be set.
            RuleFor(s => s.ApplicationDeploymentVersionUuid).NotEmpty().WithName(nameof(ApplicationDeploymentVersionUuid));
        }

        // Singleton instance of the validator. Accessible from extending classes
        internal static Validator Instance { get; } = new();
    }
}
