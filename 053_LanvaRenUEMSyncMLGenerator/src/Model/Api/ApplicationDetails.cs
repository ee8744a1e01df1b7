/*
 * Holds one application record mapped to snake_case JSON through Newtonsoft attributes:
 * identifiers, versions, distribution contents, deployment configuration and a recursive list of
 * dependencies of the same type.
 */
using System.Collections.Generic;
using LanvaRen.UEM.SyncML.Generator.Enum;
using Newtonsoft.Json;

namespace LanvaRen.UEM.SyncML.Generator.Model.Api
{
    /// <summary>
    /// Do not rename any path or model (due to JSON Deserialization, part of CIS/Hub API contract)
    /// </summary>
    public class ApplicationDetails
    {
        [JsonProperty("device_uuid")]
        public string DeviceUuid { get; set; }

        [JsonProperty("app_identifier")]
        public string AppIdentifier { get; set; }

        [JsonProperty("package_identifier")]
        public string PackageIdentifier { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }

        // renamed versionIdentifier because hub is using version_identifier to mean something else
        [JsonProperty("version_identifier")]
        public string VersionIdentifier { get; set; }

        [JsonProperty("internal_version")]
        public string InternalVersion { get; set; }

        [JsonProperty("deployment_version_uuid")]
        public string DeploymentVersionUuid { get; set; }

        [JsonProperty("distribution_contents")]
        public IList<DistributionContent> DistributionContents { get; set; }

        [JsonProperty("deployment_configuration")]
        public DeploymentConfiguration DeploymentConfiguration { get; set; }

        /// <summary>
        /// Read and written as the enum member name rather than its number; when the JSON omits the
        /// field, the initializer leaves it at Internal.
        /// </summary>
        [JsonProperty("app_source_type")]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public ApplicationSourceType AppSourceType { get; set; } = ApplicationSourceType.Internal;

        /// <summary>
        /// Has no setter, so the list exists from construction and deserialization adds dependency
        /// entries into it; each entry can carry its own Dependencies.
        /// </summary>
        [JsonProperty("dependencies")]
        public IList<ApplicationDetails> Dependencies { get; } = new List<ApplicationDetails>();
    }
}
