using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;

namespace VELVEREN.Win32.BaselineGPO.Model.Compliance
{
    /// <summary>
    /// The Gpo result meta data
    /// </summary>
    public class GpoResult
    {
        /// <summary>
        /// Policies starts as an empty list so it serializes as [] rather than null.
        /// </summary>
        public GpoResult()
        {
            Policies = new List<GpoResultPolicy>();
        }

        /// <summary>
        /// Gets the policies
        /// </summary>
        [JsonProperty("policies")]
        public IList<GpoResultPolicy> Policies { get; set; }
    }

    /// <summary>
    /// The Gpo result policy meta data which provides detailed result
    /// for compliance algorithm
    /// </summary>
    public class GpoResultPolicy
    {
        /// <summary>
        /// Settings starts as an empty list so it serializes as [] rather than null.
        /// </summary>
        public GpoResultPolicy()
        {
            Settings = new List<GpoSetting>();
        }

        /// <summary>
        /// Gets the status (e.g. missed, in compliance, updated, not compliant, n/a)
        /// </summary>
        [JsonProperty("status")]
        [JsonConverter(typeof(StringEnumConverter))]
        public PolicyState Status { get; set; }

        /// <summary>
        /// Gets the policy type
        /// </summary>
        [JsonProperty("type")]
        public PolicyType PolicyType { get; set; }

        /// <summary>
        /// Gets the class
        /// </summary>
        [JsonProperty("className")]
        public string Class { get; set; }

        /// <summary>
        /// Gets the display name (e.g. Allow Telemetry)
        /// </summary>
        [JsonProperty("displayName")]
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets the policy path (e.g. Computer Configuration/Administrative Template/Windows Components/Data Collection and Preview Builds)
        /// </summary>
        [JsonProperty("path")]
        public string Path { get; set; }

        /// <summary>
        /// Gets the uuid payload to policy
        /// </summary>
        [JsonProperty("uuid")]
        public string Uuid { get; set; }

        /// <summary>
        /// Gets the policy Id
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// Gets the policy settings
        /// </summary>
        [JsonProperty("settings")]
        public IList<GpoSetting> Settings { get; set; }
    }

    /// <summary>
    /// The "type" property picks the concrete subclass on deserialization; a new PolicyType needs a
    /// KnownSubType entry here to be read back.
    /// </summary>
    [JsonConverter(typeof(JsonSubTypes.JsonSubtypes), "type")]
    [JsonSubTypes.JsonSubtypes.KnownSubType(typeof(GPORegistrySetting), PolicyType.WindowsRegistry)]
    [JsonSubTypes.JsonSubtypes.KnownSubType(typeof(GPOWindowsServiceSetting), PolicyType.WindowsService)]
    [JsonSubTypes.JsonSubtypes.KnownSubType(typeof(GPOFirewallSetting), PolicyType.WindowsFirewall)]
    [JsonSubTypes.JsonSubtypes.KnownSubType(typeof(GpoAdmxSetting), PolicyType.AdmX)]
    [JsonSubTypes.JsonSubtypes.KnownSubType(typeof(GpoLocalSecuritySetting), PolicyType.LocalSecurity)]
    [JsonSubTypes.JsonSubtypes.KnownSubType(typeof(GpoAdvancedAuditSetting), PolicyType.AdvancedAudit)]
    public abstract class GpoSetting
    {
        /// <summary>
        /// Each subclass passes its fixed type, keeping the tag consistent with the CLR type.
        /// </summary>
        protected GpoSetting(PolicyType type)
        {
            Type = type;
        }
        /// <summary>
        /// Gets the Gpo setting Id
        /// </summary>
        [JsonProperty("id", Order = -2)]
        public string ID { get; set; }

        /// <summary>
        /// Gets the Gpo setting type
        /// </summary>
        [JsonProperty("type", Order = -2)]
        public PolicyType Type { get; set; }
    }
}
