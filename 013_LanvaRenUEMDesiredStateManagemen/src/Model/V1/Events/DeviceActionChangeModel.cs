using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1.Events
{
    /// <summary>
    /// The state of one action on the device.
    /// </summary>
    [DataContract(Name = "DeviceActionChangeModel")]
    public class DeviceActionChangeModel
    {
        [DataMember(Name = "action", EmitDefaultValue = false)]
        public string Action { get; set; }

        [DataMember(Name = "resource_uuid", EmitDefaultValue = true)]
        public Guid ResourceUuid { get; set; }

        [DataMember(Name = "resource_identifier", EmitDefaultValue = false)]
        public string ResourceIdentifier { get; set; }

        [DataMember(Name = "resource_type", EmitDefaultValue = false)]
        public ResourceType ResourceType { get; set; }

        [DataMember(Name = "status", EmitDefaultValue = false)]
        public DeviceActionStatus Status { get; set; }

        [DataMember(Name = "last_modified_at", EmitDefaultValue = false)]
        public string LastModifiedAt { get; set; }

        [DataMember(Name = "target", EmitDefaultValue = false)]
        public string Target { get; set; }

        [DataMember(Name = "version", EmitDefaultValue = false)]
        public string Version { get; set; }

        [DataMember(Name = "sources", EmitDefaultValue = false)]
        public List<Source> Sources { get; set; }
    }
}
