using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    /// <summary>
    /// A resource of a resources response.
    /// </summary>
    [DataContract(Name = "ResourceMetadataV2Model")]
    public class ResourceMetadataV2Model
    {
        [DataMember(Name = "resource_uuid", EmitDefaultValue = true)]
        public Guid ResourceUuid { get; set; }

        [DataMember(Name = "resource_type", EmitDefaultValue = false)]
        public ResourceTypeV2 ResourceType { get; set; }

        [DataMember(Name = "properties", EmitDefaultValue = false)]
        public Dictionary<string, string> Properties { get; set; }

        [DataMember(Name = "sub_resources", EmitDefaultValue = false)]
        public List<SubResourceV2> SubResources { get; set; }
    }
}
