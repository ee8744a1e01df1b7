using System.Text.Json.Serialization;

namespace Intel.Ccs.Collector.Models
{
    /// <summary>
    /// The upload state of one feature in the manifest post's response.
    /// </summary>
    public class FeaturesDto
    {
        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("validated")]
        public bool Validated { get; set; }

        [JsonPropertyName("uploaded")]
        public bool Uploaded { get; set; }

        [JsonPropertyName("error")]
        public string Error { get; set; }
    }
}
