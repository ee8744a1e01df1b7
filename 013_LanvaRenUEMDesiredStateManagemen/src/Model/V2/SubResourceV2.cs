using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    /// <summary>
    /// A sub resource of a resource in a resources response.
    /// </summary>
    [DataContract(Name = "SubResourceV2")]
    public class SubResourceV2
    {
        [DataMember(Name = "resource_uuid", EmitDefaultValue = true)]
        public Guid ResourceUuid { get; set; }

        [DataMember(Name = "resource_type", EmitDefaultValue = false)]
        public ResourceTypeV2 ResourceType { get; set; }

        [DataMember(Name = "properties", EmitDefaultValue = false)]
        public Dictionary<string, string> Properties { get; set; }
    }
}
