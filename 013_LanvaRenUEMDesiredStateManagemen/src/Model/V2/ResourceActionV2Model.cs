using System;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    /// <summary>
    /// An action on a resource of a resources response.
    /// </summary>
    [DataContract(Name = "ResourceActionV2Model")]
    public class ResourceActionV2Model
    {
        [DataMember(Name = "action_uuid", EmitDefaultValue = true)]
        public Guid ActionUuid { get; set; }

        [DataMember(Name = "resource_type", EmitDefaultValue = false)]
        public ResourceTypeV2 ResourceType { get; set; }

        [DataMember(Name = "action_type", EmitDefaultValue = false)]
        public string ActionType { get; set; }

        [DataMember(Name = "properties", EmitDefaultValue = false)]
        public System.Collections.Generic.Dictionary<string, string> Properties { get; set; }
    }
}
