/*
 * Sample payload: the sensor attribute list serializes under the JSON name "Attributes", alongside
 * a nullable all-sensors-unassigned flag.
 */
using System.Collections.Generic;
using VELVEREN.Win32.Agent.Entity.DeviceSensors;
using Newtonsoft.Json;

namespace EvviNo.WUA.DeviceSensor.Business.DeviceSensorSampleSender
{
    public class Data
    {
        [JsonProperty(PropertyName = "Attributes")]
        public List<SensorAttribute> SensorAttributes { get; set; }

        public bool? AreAllSensorsUnassigned { get; set; }

    }
}
