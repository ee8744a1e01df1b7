using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Intel.Ccs.Client.Settings
{
    /// <summary>
    /// A structure for the reply message to the 'api/{version-number}/client/settings' endpoint
    /// </summary>
    internal class ClientSettingsDto
    {
        /// <summary>
        /// List of modules enabled on the server
        /// </summary>
        [JsonPropertyName("modules")]
        public List<ModulesDto> Modules { get; set; }

        /// <summary>
        /// Dictionary of server settings
        /// </summary>
        [JsonPropertyName("settings")]
        public Dictionary<string, object> Settings { get; set; }
    }
}
