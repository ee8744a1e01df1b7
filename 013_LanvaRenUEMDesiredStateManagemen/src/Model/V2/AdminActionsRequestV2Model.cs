using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    /// <summary>
    /// Request body of AdminActionV2Api.SaveAdminActionsV2.
    /// </summary>
    [DataContract(Name = "AdminActionsRequestV2Model")]
    public class AdminActionsRequestV2Model
    {
        [DataMember(Name = "audit_context", EmitDefaultValue = false)]
        public AuditContext AuditContext { get; set; }
    }
}
