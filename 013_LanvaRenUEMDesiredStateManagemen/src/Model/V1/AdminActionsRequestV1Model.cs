using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1
{
    /// <summary>
    /// Request body of AdminActionV1Api.SaveAdminActions.
    /// </summary>
    [DataContract(Name = "AdminActionsRequestV1Model")]
    public class AdminActionsRequestV1Model
    {
    }
}
