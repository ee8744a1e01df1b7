using System;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1.Events
{
    /// <summary>
    /// Where an action or a desired resource comes from.
    /// </summary>
    [DataContract(Name = "Source")]
    public class Source
    {
        public Source(string type = default(string), Guid? identifier = default(Guid?), string name = default(string), string tag = default(string))
        {
            this.Type = type;
            this.Identifier = identifier;
            this.Name = name;
            this.Tag = tag;
        }

        [DataMember(Name = "type", EmitDefaultValue = false)]
        public string Type { get; set; }

        [DataMember(Name = "identifier", EmitDefaultValue = false)]
        public Guid? Identifier { get; set; }

        [DataMember(Name = "name", EmitDefaultValue = false)]
        public string Name { get; set; }

        [DataMember(Name = "tag", EmitDefaultValue = false)]
        public string Tag { get; set; }
    }
}
