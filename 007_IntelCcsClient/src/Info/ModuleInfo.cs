/*
 * JSON shapes for a list of modules, each with an id, name and enabled flag. The list defaults to
 * empty, so a JSON document without a modules array leaves it empty rather than null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;

namespace Intel.Ccs.Client.Info
{
    internal class ModuleInfo
    {
        [JsonPropertyName("id")]
        public string Id { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("enabled")]
        public bool Enabled { get; set; }
    }

    internal class ModuleInfoList
    {
        [JsonPropertyName("modules")]
        public IEnumerable<ModuleInfo> Modules { get; set; } = Enumerable.Empty<ModuleInfo>();
    }
}
