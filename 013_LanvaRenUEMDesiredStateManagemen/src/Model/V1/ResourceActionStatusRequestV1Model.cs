using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1
{
    /// <summary>
    /// Request body of ResourceActionsV1Api.PostActionsStatus.
    /// </summary>
    [DataContract(Name = "ResourceActionStatusRequestV1Model")]
    public class ResourceActionStatusRequestV1Model
    {
    }
}
