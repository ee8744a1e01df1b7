/*
 * Data shapes for reporting the client library version, report time and modules as JSON with
 * snake_case property names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.Json.Serialization;

namespace Intel.Ccs.Client.Info
{
    [DisplayName("clientLibraryInfo")]
    internal class ClientLibraryInfoDto
    {
        [JsonPropertyName("client_library_version")]
        public string ClientLibraryVersion { get; set; } = string.Empty;

        /// <summary>
        /// Defaults to the current UTC time in Unix milliseconds, taken when each instance is
        /// created.
        /// </summary>
        [JsonPropertyName("last_reported")]
        public long LastReported { get; set; } = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        /// <summary>
        /// Defaults to an empty sequence, so an unset list serializes as an empty array rather than
        /// null.
        /// </summary>
        [JsonPropertyName("modules")]
        public IEnumerable<InfoModule> Modules { get; set; } = Enumerable.Empty<InfoModule>();
    }

    internal class InfoModule
    {
        [JsonPropertyName("name")]
        public string Name { get; set; } = string.Empty;

        [JsonPropertyName("version")]
        public string Version { get; set; } = string.Empty;
    }
}
