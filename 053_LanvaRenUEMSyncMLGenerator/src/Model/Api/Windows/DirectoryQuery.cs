/*
 * A directory lookup with an id, type, path, Win64 flag and nested FileQuery; a RegistryQuery
 * contingency holds one under directory_query.
 */
using Newtonsoft.Json;

namespace LanvaRen.UEM.SyncML.Generator.Model.Api.Windows
{
    public class DirectoryQuery
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("path")]
        public string Path { get; set; }

        [JsonProperty("win64")]
        public bool Win64 { get; set; }

        [JsonProperty("file_query")]
        public FileQuery FileQuery { get; set; }
    }
}
