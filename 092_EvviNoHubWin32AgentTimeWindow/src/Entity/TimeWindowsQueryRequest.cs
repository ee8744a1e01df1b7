using Newtonsoft.Json;

using System;
using System.Collections.Generic;

namespace EvviNo.Hub.Win32Agent.TimeWindow.Entity
{
    /// <summary>
    /// Defines query parameters for time window entitlements.
    /// </summary>
    public class TimeWindowsQueryRequest
    {
        /// <summary>
        /// Gets or sets the GUIDs of Time Windows.
        /// </summary>
        [JsonProperty("uuids")]
        public IEnumerable<Guid> TimeWindowGuids { get; set; }

        /// <summary>
        /// Gets or sets access token that is required for Payload Api call.
        /// </summary>
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }
    }
}
