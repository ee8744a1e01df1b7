/*
 * Holds a version, timestamp and hash for JSON, leaving Version out when null.
 */
using Newtonsoft.Json;

namespace EvviNo.Hub.UpdateManager
{
    public class ManifestFileProps
    {
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Version { get; set; }

        public string Timestamp { get; set; }

        public string Hash { get; set; }
    }
}
