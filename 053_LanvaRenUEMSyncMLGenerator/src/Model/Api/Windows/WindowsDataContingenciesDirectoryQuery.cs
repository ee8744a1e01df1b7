/*
 * Directory query contingency with path, Win64 flag and FileQuery; Type is always
 * "DirectoryQuery", while the plain DirectoryQuery class lets its type be set.
 */
using Newtonsoft.Json;

namespace LanvaRen.UEM.SyncML.Generator.Model.Api.Windows
{
    public class WindowsDataContingenciesDirectoryQuery : Property
    {
        [JsonProperty("path")]
        public string Path { get; set; }

        [JsonProperty("win64")]
        public bool Win64 { get; set; }

        [JsonProperty("file_query")]
        public FileQuery FileQuery { get; set; }

        public override string Type { get; } = "DirectoryQuery";
    }
}
