using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Intel.Ccs.Client.Settings
{
    /// <summary>
    /// One feature of a module's settings and its own settings.
    /// </summary>
    internal class FeatureDto
    {
        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("settings")]
        public Dictionary<string, object> Settings { get; set; }
    }
}
