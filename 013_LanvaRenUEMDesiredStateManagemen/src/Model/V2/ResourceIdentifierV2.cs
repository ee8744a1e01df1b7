using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    /// <summary>
    /// What an override names its resource by when it has no resource uuid: the identifier's type
    /// (RESOURCE_UUID, BUNDLE_IDENTIFIER, PAYLOAD_TYPE) and its value.
    /// </summary>
    [DataContract(Name = "ResourceIdentifierV2")]
    public class ResourceIdentifierV2
    {
        [DataMember(Name = "type", EmitDefaultValue = false)]
        public string Type { get; set; }

        [DataMember(Name = "value", EmitDefaultValue = false)]
        public string Value { get; set; }
    }
}
