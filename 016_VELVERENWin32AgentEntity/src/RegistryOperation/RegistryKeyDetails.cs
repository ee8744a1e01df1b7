/*
 * One registry value as JSON, with name, data, type and path all kept as strings.
 */
namespace VELVEREN.Win32.Agent.Entity.RegistryOperation
{
    using Newtonsoft.Json;

    public class RegistryKeyDetails
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("data")]
        public string Data { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("path")]
        public string Path { get; set; }
    }
}
