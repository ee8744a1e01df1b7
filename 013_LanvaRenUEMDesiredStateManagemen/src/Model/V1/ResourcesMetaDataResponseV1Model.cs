using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1
{
    /// <summary>
    /// Response of ResourcesV1Api.
    /// </summary>
    [DataContract(Name = "ResourcesMetaDataResponseV1Model")]
    public class ResourcesMetaDataResponseV1Model
    {
        [DataMember(Name = "token", EmitDefaultValue = false)]
        public string Token { get; set; }

        [DataMember(Name = "seeded_resources", EmitDefaultValue = false)]
        public ResourcesMetaDataResponseV1ModelSeededResources SeededResources { get; set; }

        [DataMember(Name = "resources", EmitDefaultValue = false)]
        public List<ResourceMetadataV1Model> Resources { get; set; }

        [DataMember(Name = "actions", EmitDefaultValue = false)]
        public List<ResourceActionV1Model> Actions { get; set; }

        [DataMember(Name = "overrides", EmitDefaultValue = false)]
        public List<ResourceOverrideResponseV1Model> Overrides { get; set; }
    }
}
