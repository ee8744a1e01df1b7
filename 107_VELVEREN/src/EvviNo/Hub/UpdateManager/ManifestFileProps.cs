/*
 * Manifest entry with a hash, timestamp and version; Json.NET skips Version when it is null.
 */
using Newtonsoft.Json;
using System;

namespace EvviNo.Hub.UpdateManager
{
    public class ManifestFileProps
    {
        public string Hash { get; set; }
        public string Timestamp { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Version { get; set; }
    }
}
