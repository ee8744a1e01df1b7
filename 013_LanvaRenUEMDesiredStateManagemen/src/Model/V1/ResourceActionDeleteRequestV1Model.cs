using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1
{
    /// <summary>
    /// Request body of ResourceActionsV1Api.DeleteDeviceActionsForResources.
    /// </summary>
    [DataContract(Name = "ResourceActionDeleteRequestV1Model")]
    public class ResourceActionDeleteRequestV1Model
    {
    }
}
