/*
 * Data contract holding the time an OS update was approved, serialized as approved_time.
 */
using System;

namespace EvviNo.Hub.DeviceState.OsUpdate
{
    [System.Runtime.Serialization.DataContract]
    public class ApprovalDetails
    {
        [System.Runtime.Serialization.DataMember(Name = "approved_time", IsRequired = false)]
        public DateTime ApprovedTime { get; set; }
    }
}
