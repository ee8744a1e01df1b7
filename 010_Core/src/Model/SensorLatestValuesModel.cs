/*
 * Data-contract record of a sensor's UUID, name and latest value.
 */
using System;
using System.Runtime.Serialization;

namespace Core.Model
{
    [DataContract]
    public partial class SensorLatestValuesModel : AgentBaseModel
    {
        /// <summary>
        /// With EmitDefaultValue false, a Guid.Empty UUID is left out of serialized output, and so
        /// are the string members when they are null.
        /// </summary>
        [DataMember(Name = "SensorUuid", EmitDefaultValue = false)]
        public Guid SensorUuid { get; set; }

        [DataMember(Name = "SensorName", EmitDefaultValue = false)]
        public string SensorName { get; set; }

        [DataMember(Name = "LatestValue", EmitDefaultValue = false)]
        public string LatestValue { get; set; }
    }
}
