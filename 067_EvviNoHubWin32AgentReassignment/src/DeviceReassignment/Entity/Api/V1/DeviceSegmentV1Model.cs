/*
 * Wire model for one device segment, serialized as an "attributes" object. Because
 * EmitDefaultValue is false, the member is left out while the dictionary is null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity.Api.V1
{
    [DataContract]
    public class DeviceSegmentV1Model
    {
        /// <summary>
        /// Device segment attribute.
        /// </summary>
        [DataMember(Name = "attributes", EmitDefaultValue = false)]
        public Dictionary<string, object> Attributes { get; set; }
    }
}
