/*
 * JSON shape of a module's settings record: id, name, a numeric last_update stamp, its feature
 * list, and a free-form map of setting values typed as object.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Intel.Ccs.Client.Settings
{
    internal class ModuleSettingsDto
    {
        [JsonPropertyName("id")]
        public string Id { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("last_update")]
        public long LastUpdate { get; set; }

        [JsonPropertyName("features")]
        public IEnumerable<FeatureDto> Features { get; set; }

        [JsonPropertyName("settings")]
        public Dictionary<string, object> Settings { get; set; }
    }
}
