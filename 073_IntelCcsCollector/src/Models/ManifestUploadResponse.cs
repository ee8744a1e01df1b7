/*
 * Shape of a successful manifest upload reply, read with System.Text.Json: the manifest uuid and
 * per-feature results.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Intel.Ccs.Collector.Models
{
    public class ManifestUploadResponse
    {
        [JsonPropertyName("uuid")]
        public string Uuid { get; set; }

        [JsonPropertyName("features")]
        public List<FeaturesDto> Features { get; set; }
    }
}
