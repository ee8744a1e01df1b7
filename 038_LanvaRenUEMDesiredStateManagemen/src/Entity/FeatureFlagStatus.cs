using LanvaRen.UEM.DesiredStateManagement.Converters;
using LanvaRen.UEM.DesiredStateManagement.Utilities;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// Evaluated feature flag status returned by DsApi
    /// </summary>
    public class FeatureFlagStatus
    {
        /// <summary>
        /// Name of the FeatureFlag
        /// </summary>
        [JsonPropertyName("name")]
        public FeatureFlag Name { get; set; }

        /// <summary>
        /// Whether the feature flag is enabled
        /// </summary>
        [JsonPropertyName("isEnabled")]
        [JsonConverter(typeof(BooleanJsonConverter))]
        public bool IsEnabled { get; set; }
    }
}
