using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Intel.Ccs.Client.Settings
{
    /// <summary>
    /// One module enabled on the server, with the names of its enabled features.
    /// </summary>
    internal class ModulesDto
    {
        [JsonPropertyName("id")]
        public string Id { get; set; }

        [JsonPropertyName("features")]
        public IEnumerable<string> Features { get; set; }
    }
}
