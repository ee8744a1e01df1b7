/*
 * Records a device's status for one workflow: its uuid, version, name and config bundle id, the
 * status value, and when it was last modified, each under a snake_case data member name.
 * LastModifiedOn is a DateTime without an offset.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState
{
    [ExcludeFromCodeCoverage]
    [DataContract]
    public class WorkflowStatus
    {
        [DataMember( Name = "uuid" )]
        public Guid Uuid { get; set; }

        [DataMember( Name = "version" )]
        public string Version { get; set; }

        [DataMember( Name = "status" )]
        public WorkflowDeviceStatus Status { get; set; }

        [DataMember( Name = "last_modified_on" )]
        public DateTime LastModifiedOn { get; set; }

        [DataMember( Name = "name" )]
        public string Name { get; set; }

        [DataMember( Name = "config_bundle_id" )]
        public string ConfigBundleId { get; set; }
    }
}
