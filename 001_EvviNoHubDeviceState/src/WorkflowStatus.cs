/*
 * Holds one workflow's status as mapped from snake_case JSON. LastModifiedOn is non-nullable, so
 * an absent value becomes DateTime.MinValue.
 */
using Newtonsoft.Json;
using System;

namespace EvviNo.Hub.DeviceState
{
    public class WorkflowStatus
    {
        [JsonProperty("uuid")]
        public string Uuid { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("last_modified_on")]
        public DateTime LastModifiedOn { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
