using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1.Events
{
    /// <summary>
    /// One resource of the desired resource list.
    /// </summary>
    [DataContract(Name = "DeviceDesiredResourceModel")]
    public class DeviceDesiredResourceModel
    {
        [DataMember(Name = "resource_uuid", EmitDefaultValue = true)]
        public Guid ResourceUuid { get; set; }

        [DataMember(Name = "resource_identifier", EmitDefaultValue = false)]
        public string ResourceIdentifier { get; set; }

        [DataMember(Name = "type", EmitDefaultValue = false)]
        public ResourceType Type { get; set; }

        [DataMember(Name = "action_type", EmitDefaultValue = false)]
        public string ActionType { get; set; }

        [DataMember(Name = "version", EmitDefaultValue = false)]
        public string Version { get; set; }

        [DataMember(Name = "target", EmitDefaultValue = false)]
        public string Target { get; set; }

        [DataMember(Name = "sources", EmitDefaultValue = false)]
        public List<DeviceDesiredResourceSourceModel> Sources { get; set; }
    }
}
