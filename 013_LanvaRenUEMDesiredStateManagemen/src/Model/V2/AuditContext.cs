using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    /// <summary>
    /// Who asked for a change and from where.
    /// </summary>
    [DataContract(Name = "AuditContext")]
    public class AuditContext
    {
        [DataMember(Name = "source", EmitDefaultValue = false)]
        public string Source { get; set; }

        [DataMember(Name = "actor", EmitDefaultValue = false)]
        public Actor Actor { get; set; }
    }
}
