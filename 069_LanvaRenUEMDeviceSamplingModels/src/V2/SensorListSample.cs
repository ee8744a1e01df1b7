/*
 * Defines a sensor entry with an id, a name and an attribute value, and a sample that holds a list
 * of these entries. The sample's hash input is each sensor's name followed by its value's Name,
 * ExecutedAt and Value, in list order. Neither Uuid nor IsPartial goes into the hash input.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json.Serialization;
using LanvaRen.UEM.DeviceSampling.Models.V2.Sensors;
using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json;
using Attribute = LanvaRen.UEM.DeviceSampling.Models.V2.Sensors.Attribute;
using JsonConverterAttribute = System.Text.Json.Serialization.JsonConverterAttribute;
using JsonIgnoreAttribute = System.Text.Json.Serialization.JsonIgnoreAttribute;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public sealed class SensorEntity
    {
        /// <summary>
        /// Omitted from System.Text.Json output when it is Guid.Empty.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public Guid Uuid { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string Name { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public Attribute Value { get; set; }
    }

    [Serializable]
    public class SensorListSample : InterrogatorTypedSample
    {
        [JsonConverter(typeof(BooleanConverter<bool>))]
        public bool IsPartial { get; set; }

        public List<SensorEntity> Sensors { get; set; }

        public override SampleTypes SampleType { get; } = SampleTypes.DeviceSensorSample;

        /// <summary>
        /// Sensor order is kept, so reordering the same sensors changes the hash input. Fields are
        /// appended with no separator, so neighbouring values can run together.
        /// </summary>
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            if (this.Sensors != null)
            {
                foreach (SensorEntity sensor in this.Sensors)
                {
                    stringBuilder.Append(sensor.Name);
                    // A sensor with no value adds only its name.
                    if (sensor.Value != null)
                    {
                        stringBuilder.Append(sensor.Value.Name);
                        stringBuilder.Append(sensor.Value.ExecutedAt);
                        stringBuilder.Append(sensor.Value.Value);
                    }
                }
            }

            return stringBuilder.ToString();
        }
    }
}
