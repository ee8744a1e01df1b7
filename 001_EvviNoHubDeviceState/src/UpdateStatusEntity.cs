/*
 * Minimal identity of an updated item, its uuid and version, as JSON strings.
 */
using System;
using Newtonsoft.Json;

namespace EvviNo.Hub.DeviceState
{
    public class UpdateStatusEntity
    {
        [JsonProperty("uuid")]
        public string Uuid { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }
    }
}
