using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1
{
    /// <summary>
    /// Request body of BlockUnblockActionsV1Api.BlockResourceActions.
    /// </summary>
    [DataContract(Name = "ResourceBlockV1Request")]
    public class ResourceBlockV1Request
    {
        [DataMember(Name = "audit_context", EmitDefaultValue = false)]
        public V2.AuditContext AuditContext { get; set; }
    }
}
