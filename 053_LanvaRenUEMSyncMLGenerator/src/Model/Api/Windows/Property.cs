/*
 * Abstract base for data contingency entries; each subclass fixes Type as a constant string, and
 * JSON is handled by BasePropertyConverter.
 */
using LanvaRen.UEM.SyncML.Generator.Model.Api.Hub.Converters;
using Newtonsoft.Json;

namespace LanvaRen.UEM.SyncML.Generator.Model.Api.Windows
{
    [JsonConverter(typeof(BasePropertyConverter))]
    public abstract class Property
    {
        [JsonProperty("type")]
        public abstract string Type { get; }

        [JsonProperty("id")]
        public string Id { get; set; }
    }
}
