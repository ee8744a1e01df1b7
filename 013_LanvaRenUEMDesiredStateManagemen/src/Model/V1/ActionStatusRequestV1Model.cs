using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1
{
    /// <summary>
    /// Request body of ActionStatusV1Api.UpdateActionsStatus.
    /// </summary>
    [DataContract(Name = "ActionStatusRequestV1Model")]
    public class ActionStatusRequestV1Model
    {
    }
}
