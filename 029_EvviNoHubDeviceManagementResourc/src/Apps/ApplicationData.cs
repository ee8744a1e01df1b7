/*
 * Holds one installed application as reported to the server in inventory JSON. Each property maps
 * to a snake_case key, and ApplicationDataProvider fills these objects from both store packages
 * and desktop applications.
 */
using VELVEREN.Win32.Agent.Entity.ApplicationDetails;
using Newtonsoft.Json;
using System;

namespace EvviNo.Hub.DeviceManagementResources.Apps
{
    /// <summary>
    /// Marked Serializable, so the type also supports .NET binary and XML-style serializers besides
    /// the JSON attributes.
    /// </summary>
    [Serializable]
    public class ApplicationData
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("source")]
        public string Source { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }

        /// <summary>
        /// This was meant to be updated by windows CMD but its a value we define in hub,
        /// So in general its not recommended that we overwrite this value when sending to server.
        /// It should have had a different value than app hash and a separate inventory field as we dont use it anywhere.
        /// But we do have some dependency from server side (our Uasync code) validating against this.
        /// So in first attempt we dont overwrite the application hash value with whats given by windows.
        /// </summary>
        [JsonProperty("app_hash")]
        public string Hash { get; set; }

        /// <summary>
        /// Only desktop applications fill the two size fields; store packages leave them at 0.
        /// </summary>
        [JsonProperty("app_size")]
        public long AppSize { get; set; }

        [JsonProperty("dynamic_size")]
        public long DynamicSize { get; set; }

        [JsonProperty("version_code")]
        public long VersionCode { get; set; }

        [JsonProperty("is_system_app")]
        public bool IsSystemApp { get; set; }

        [JsonProperty("bundle_identifier")]
        public string BundleIdentifier { get; set; }

        [JsonProperty("application_source_type")]
        public string ApplicationSourceType { get; set; }

        /// <summary>
        /// The provider never sets this, so it serializes as Guid.Empty unless another caller
        /// assigns it.
        /// </summary>
        [JsonProperty("application_uuid")]
        public Guid ApplicationUuid { get; set; }

        [JsonProperty("is_installed")]
        public bool IsInstalled { get; set; }

        [JsonProperty("installed_at")]
        public string InstalledDate { get; set; }

        [JsonProperty("reported_publisher")]
        public string ReportedPublisher { get; set; }

        [JsonProperty("installation_path")]
        public string InstalledLocation { get; set; }

        [JsonProperty("installed_locale")]
        public string InstalledLanguage { get; set; }

        /// <summary>
        /// ArchitectureType is set only for desktop applications, so store packages keep the enum's
        /// default value. Newtonsoft.Json writes enums as numbers by default.
        /// </summary>
        [JsonProperty("reported_architecture")]
        public ArchitectureType ArchitectureType { get; set; }

        [JsonProperty("uninstall_command_string")]
        public string UnInstallString { get; set; }

        [JsonProperty("quiet_uninstall_command_string")]
        public string QuietUninstallString { get; set; }

        /// <summary>
        /// Distinguishes the two sources the provider merges: Appx for store packages and Exe for
        /// desktop applications.
        /// </summary>
        [JsonProperty("reported_type")]
        public ReportedType Type { get; set; }

        [JsonProperty("distributor_id")]
        public string DistributorId { get; set; }


        [JsonProperty("winget_id")]
        public string WingetId { get; set; }

        [JsonProperty("winget_source")]
        public string WingetSource { get; set; }

        /// <summary>
        /// Defaults to an empty string, so it is not null unless assigned null; the provider copies
        /// the package identifier or product key into it.
        /// </summary>
        [JsonProperty("build_version")]
        public string BuildVersion { get; set; } = string.Empty;

        /// <summary>
        /// Defaults to true. The provider sets it to false for store packages, and for desktop
        /// applications it sets it from whether a user UUID is present.
        /// </summary>
        [JsonProperty("is_device_scope")]
        public bool IsDeviceScope { get; set; } = true;
    }
}
