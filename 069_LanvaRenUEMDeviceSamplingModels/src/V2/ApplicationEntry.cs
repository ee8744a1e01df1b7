/*
 * Describes one installed application within an application list sample, adding version, size,
 * source and install details to the identifier-only base. Attributes set up both serializers.
 * Newtonsoft ignores null members through JsonObject, while System.Text.Json drops null or default
 * values property by property and reads numbers and booleans through NumberConverter and
 * BooleanConverter. Two kilobyte properties are computed from byte counts, and a nested validator
 * requires the identifier.
 */
using FluentValidation;
using FluentValidation.Results;
using Newtonsoft.Json;
using System;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Extensions.Json;
using System.Diagnostics.CodeAnalysis;
using JsonConverterAttribute = System.Text.Json.Serialization.JsonConverterAttribute;
using JsonIgnoreAttribute = System.Text.Json.Serialization.JsonIgnoreAttribute;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class ApplicationEntry : BaseApplicationSampleV1
    {
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string AppHash { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonConverter(typeof(NumberConverter<int?>))]
        public int? AppleApplicationSource { get; set; }

        /// <summary>
        /// WhenWritingDefault drops AppSize when it is 0, so in System.Text.Json output a zero size
        /// looks the same as a missing one.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        [JsonConverter(typeof(NumberConverter<long>))]
        public long AppSize { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonConverter(typeof(NumberConverter<int?>))]
        public int? AppVersionCode { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string BuildVersion { get; set; }

        /// <summary>
        /// No ignore condition is set, so System.Text.Json writes a null UUID as null.
        /// </summary>
        public Guid? ApplicationUuid { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        [JsonConverter(typeof(NumberConverter<long>))]
        public long DynamicSize { get; set; }

        /// <summary>
        /// Derived from DynamicSize; 3072 bytes gives 3 and 1536 gives 1.5. It is read-only, so it
        /// is written but never read back.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        [JsonConverter(typeof(NumberConverter<decimal>))]
        public decimal DynamicSizeKiloBytes => DynamicSize / 1024m;

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? HasUpdateAvailable { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? IsSystemApp { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? IsUserInstalledApp { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string Name { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string NewVersion { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string Version { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string VersionHash { get; set; }

        /// <summary>
        /// Unlike the nullable flags, this and IsDeviceScopedApp are always written, false
        /// included.
        /// </summary>
        [JsonConverter(typeof(BooleanConverter<bool>))]
        public bool IsProvisioningEnabled { get; set; }

        public SupportedApplicationType ApplicationType { get; set; }

        public bool IsEnriched { get; set; }

        [JsonConverter(typeof(BooleanConverter<bool>))]
        public bool IsDeviceScopedApp { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonConverter(typeof(NumberConverter<int?>))]
        public int? ExternalVersionId { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string DistributorIdentifier { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string InstalledDate { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string ReportedPublisher { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string InstalledLocation { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string InstalledLanguage { get; set; }

        /// <summary>
        /// WhenWritingDefault drops this enum when it holds its zero value; ReportedType and
        /// WindowsAppArchitecture behave the same way.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public ArchitectureType ArchitectureType { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string UnInstallString { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string QuietUninstallString { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public ReportedType ReportedType { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string WingetId { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string WingetSource { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public WindowsAppArchitecture WindowsAppArchitecture { get; set; }
        /// <summary>
        /// Not part of ApplicationListSample's hash input, nor are AppHash, DistributorIdentifier
        /// and AppleApplicationSourceName, so changing only these leaves that hash unchanged.
        /// </summary>
        public bool IsUnifiedAppSample { get; set; }

        /// <summary>
        /// Bytes to Kb conversion to be used in conjunction along with AppSize
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        [JsonConverter(typeof(NumberConverter<double>))]
        public double BundleSizeKiloBytes => AppSize / 1024d;

        /// <summary>
        /// A nullable enum set separately from the numeric AppleApplicationSource; nothing here
        /// keeps the two in step.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public AppleApplicationSource? AppleApplicationSourceName { get; set; }

        /// <summary>
        /// Single shared validator: the private constructor and the static Instance mean the rules
        /// are built only once.
        /// </summary>
        internal sealed class Validator : AbstractValidator<ApplicationEntry>
        {
            private Validator()
            {
                // NotEmpty also rejects whitespace-only text. The identifier is the key used for
                // per-entry hashes in ApplicationListSample.
                RuleFor(s => s.Identifier).NotNull().NotEmpty();
            }

            internal static Validator Instance { get; } = new Validator();
        }
    }
}
