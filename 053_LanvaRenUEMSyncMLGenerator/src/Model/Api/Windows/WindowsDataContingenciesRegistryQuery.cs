/*
 * Registry lookup contingency with key, subkey, value name and type, a Win64 flag and nested
 * DirectoryQuery; Type is always "RegistryQuery".
 */
using Newtonsoft.Json;

namespace LanvaRen.UEM.SyncML.Generator.Model.Api.Windows
{
    public class WindowsDataContingenciesRegistryQuery : Property
    {
        [JsonProperty("subkey")]
        public string Subkey { get; set; }

        [JsonProperty("value_name")]
        public string ValueName { get; set; }

        [JsonProperty("value_type")]
        public string ValueType { get; set; }

        [JsonProperty("key")]
        public string Key { get; set; }

        /// <summary>
        /// A plain DirectoryQuery, not a Property, so no Property converter is involved here.
        /// </summary>
        [JsonProperty("directory_query")]
        public DirectoryQuery DirectoryQuery { get; set; }

        [JsonProperty("win64")]
        public bool Win64 { get; set; }

        public override string Type { get; } = "RegistryQuery";
    }
}
