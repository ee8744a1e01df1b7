/*
 * JSON request body pairing a sensor UUID with an access token under the snake_case keys shown.
 */
using System;
using Newtonsoft.Json;

namespace VELVEREN.Win32.Agent.Entity.DeviceSensors
{
    public class SensorDefinitionRequestPayload
    {
        [JsonProperty("sensor_uuid")]
        public Guid SensorUuid { get; set; }

        [JsonProperty("access_token")]
        public string AccessToken { get; set; }
    }
}
