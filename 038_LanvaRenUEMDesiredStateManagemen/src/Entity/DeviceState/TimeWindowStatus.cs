/*
 * Records a device's status for one time window, identified by uuid and version, with the time it
 * was last updated. LastUpdatedOn is a DateTime without an offset.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState
{
    [DataContract]
    [ExcludeFromCodeCoverage]
    public class TimeWindowStatus
    {
        [DataMember( Name = "uuid" )]
        public Guid Uuid { get; set; }

        [DataMember( Name = "version" )]
        public string Version { get; set; }

        [DataMember( Name = "status" )]
        public TimeWindowDeviceStatus Status { get; set; }

        [DataMember( Name = "last_updated_on" )]
        public DateTime LastUpdatedOn { get; set; }
    }
}
