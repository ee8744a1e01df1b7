/*
 * A digest entry pairing an algorithm name string with its value string, listed under
 * DistributionContent.Digests.
 */
using Newtonsoft.Json;

namespace LanvaRen.UEM.SyncML.Generator.Model.Api
{
    public class Digest
    {
        [JsonProperty("algorithm")]
        public string Algorithm { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }
    }
}
