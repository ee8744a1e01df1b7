/*
 * Body of the V1 device checkout request, written as a data contract with snake_case member names.
 * Members still at their default value are left out of the output.
 */
using System;
using System.Runtime.Serialization;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity.Api.V1
{
    [DataContract]
    public class DeviceUserCheckoutV1RequestModel
    {
        [DataMember(Name = "one_time_token", EmitDefaultValue = false)]
        public Guid OneTimeToken { get; set; }

        [DataMember(Name = "device_state", EmitDefaultValue = false)]
        public DeviceStateV1Model DeviceState { get; set; }

        /// <summary>
        /// An id of 0 is the int default, so it is not written to the body.
        /// </summary>
        [DataMember(Name = "eula_content_id", EmitDefaultValue = false)]
        public int EulaContentId { get; set; }
    }
}
