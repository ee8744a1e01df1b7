using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity.Api.V1
{
    [DataContract]
    public class DeviceStateV1Model
    {
        /// <summary>
        /// UUID of the device.
        /// </summary>
        [DataMember(Name = "uuid", EmitDefaultValue = false)]
        public Guid? Uuid { get; set; }

        /// <summary>
        /// List of segments with device info for single user model.
        /// </summary>
        [DataMember(Name = "segments", EmitDefaultValue = false)]
        public Dictionary<string, DeviceSegmentV1Model> Segments { get; set; }
    }
}
