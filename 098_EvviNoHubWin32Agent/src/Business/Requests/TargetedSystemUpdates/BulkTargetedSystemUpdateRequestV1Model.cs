/*
 * Shapes the JSON body of a bulk targeted system update request: a list of update identifiers plus
 * an access token, under snake_case names.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace EvviNo.Hub.Win32Agent.Business.Requests.TargetedSystemUpdates
{
    public class BulkTargetedSystemUpdateRequestV1Model
    {
        [JsonProperty(PropertyName = "targeted_system_updates")]
        public List<TargetedSystemUpdateQueryInfo> TargetedSystemUpdates { get; set; }
        [JsonProperty(PropertyName = "access_token")]
        public string AccessToken { get; set; }
    }
}
