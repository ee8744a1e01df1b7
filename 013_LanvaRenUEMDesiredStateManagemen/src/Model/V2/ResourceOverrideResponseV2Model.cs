using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    /// <summary>
    /// An override of a V2 resources response.
    /// </summary>
    [DataContract(Name = "ResourceOverrideResponseV2Model")]
    public class ResourceOverrideResponseV2Model
    {
        [DataMember(Name = "resource_type", EmitDefaultValue = false)]
        public ResourceTypeV2 ResourceType { get; set; }

        [DataMember(Name = "action_type", EmitDefaultValue = false)]
        public string ActionType { get; set; }

        [DataMember(Name = "target", EmitDefaultValue = false)]
        public string Target { get; set; }

        [DataMember(Name = "version", EmitDefaultValue = false)]
        public string Version { get; set; }

        [DataMember(Name = "override_type", EmitDefaultValue = false)]
        public OverrideTypeV2 OverrideType { get; set; }

        [DataMember(Name = "override_status", EmitDefaultValue = false)]
        public OverrideStatusV2 OverrideStatus { get; set; }

        [DataMember(Name = "resource_policy", EmitDefaultValue = false)]
        public ResourcePolicyV2 ResourcePolicy { get; set; }

        [DataMember(Name = "source", EmitDefaultValue = false)]
        public SourceV2 Source { get; set; }

        [DataMember(Name = "resource_identifier", EmitDefaultValue = false)]
        public ResourceIdentifierV2 ResourceIdentifier { get; set; }
    }
}
