using System;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    /// <summary>
    /// Where an override comes from.
    /// </summary>
    [DataContract(Name = "SourceV2")]
    public class SourceV2
    {
        [DataMember(Name = "component", EmitDefaultValue = false)]
        public string Component { get; set; }

        [DataMember(Name = "identifier", EmitDefaultValue = false)]
        public Guid? Identifier { get; set; }

        [DataMember(Name = "name", EmitDefaultValue = false)]
        public string Name { get; set; }

        [DataMember(Name = "tag", EmitDefaultValue = false)]
        public string Tag { get; set; }
    }
}
