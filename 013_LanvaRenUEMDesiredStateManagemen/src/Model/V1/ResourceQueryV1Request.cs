using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1
{
    /// <summary>
    /// Request body of BlockUnblockActionsV1Api.GetBlockedResources.
    /// </summary>
    [DataContract(Name = "ResourceQueryV1Request")]
    public class ResourceQueryV1Request
    {
    }
}
