/*
 * Sample body with transaction ids, a partial flag and sensor data; Data is serialized under the
 * JSON name "Data".
 */
using Newtonsoft.Json;

namespace EvviNo.WUA.DeviceSensor.Business.DeviceSensorSampleSender
{
    public class Sample
    {
        public bool IsPartial { get; set; }

        public Guid CurrentTransactionId { get; set; }

        public Guid PreviousTransactionId { get; set; }

        [JsonProperty(PropertyName = "Data")]
        public Data Data { get; set; }
    }
}
