/*
 * Data carrier for one app's deployment record that can be serialized by both System.Text.Json and
 * Newtonsoft.Json. System.Text.Json uses the camelCase names from JsonPropertyName. Newtonsoft
 * ignores those attributes and names the properties through the naming strategy type given in
 * JsonObject, so the two serializers need not agree on member names. Times and queued states are
 * kept as strings rather than parsed types.
 */
using System.Text.Json.Serialization;
using Newtonsoft.Json;
using EvviNo.Hub.SfdAgent.Common.Converters;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    [JsonObject(NamingStrategyType =typeof(PascalCaseNamingStrategy))]
    public class AppDeploymentInfo
    {
        
        [JsonPropertyName("id")]
        public string Id { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("version")]
        public string Version { get; set; }

        [JsonPropertyName("hash")]
        public string Hash { get; set; }

        [JsonPropertyName("upgradeCode")]
        public string UpgradeCode { get; set; }

        [JsonPropertyName("userApp")]
        public bool UserApp { get; set; }

        [JsonPropertyName("installCount")]
        public uint InstallCount { get; set; }

        [JsonPropertyName("status")]
        public uint Status { get; set; }

        [JsonPropertyName("isInstalled")]
        public bool IsInstalled { get; set; }

        [JsonPropertyName("isReinstalled")]
        public bool IsReinstalled { get; set; }

        [JsonPropertyName("isUserUninstalled")]
        public bool IsUserUninstalled { get; set; }

        [JsonPropertyName("isDependencyMissing")]
        public bool IsDependencyMissing { get; set; }

        [JsonPropertyName("lastAction")]
        public string LastAction { get; set; }

        [JsonPropertyName("lastDeploymentTime")]
        public string LastDeploymentTime { get; set; }

        /// <summary>
        /// Nullable, so a record with no error value leaves it null rather than zero.
        /// </summary>
        [JsonPropertyName("lastError")]
        public int? LastError { get; set; }

        [JsonPropertyName("lastErrorDesc")]
        public string LastErrorDesc { get; set; }

        [JsonPropertyName("lastParentId")]
        public string LastParentId { get; set; }

        [JsonPropertyName("queuedExecutionState")]
        public string QueuedExecutionState { get; set; }

        [JsonPropertyName("queuedAction")]
        public string QueuedAction { get; set; }

        /// <summary>
        /// These counters are nullable, unlike InstallCount, so a missing value can be told apart
        /// from zero.
        /// </summary>
        [JsonPropertyName("appInstallCount")]
        public uint? AppInstallCount { get; set; }

        [JsonPropertyName("appUninstallCount")]
        public uint? AppUninstallCount { get; set; }
    }
}
