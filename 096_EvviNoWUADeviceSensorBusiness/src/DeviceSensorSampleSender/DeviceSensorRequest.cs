/*
 * Request body for a device sensor sample; DeviceId is serialized under the JSON name "Udid".
 */
using Newtonsoft.Json;

namespace EvviNo.WUA.DeviceSensor.Business.DeviceSensorSampleSender
{
    public class DeviceSensorRequest
    {
        [JsonProperty(PropertyName = "Udid")]
        public string DeviceId { get; set; }

        public string LogMessage { get; set; }

        public Sample Sample { get; set; }
    }
}
