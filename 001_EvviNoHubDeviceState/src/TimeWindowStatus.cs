/*
 * Holds one time window's status as mapped from snake_case JSON. LastUpdatedOn is non-nullable, so
 * an absent value becomes DateTime.MinValue.
 */
using Newtonsoft.Json;
using System;

namespace EvviNo.Hub.DeviceState
{
    public class TimeWindowStatus
    {
        [JsonProperty("uuid")]
        public string Uuid { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("last_updated_on")]
        public DateTime LastUpdatedOn { get; set; }
    }
}
