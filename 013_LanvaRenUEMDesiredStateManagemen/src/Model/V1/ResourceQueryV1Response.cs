using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1
{
    /// <summary>
    /// Response of BlockUnblockActionsV1Api.GetBlockedResources.
    /// </summary>
    [DataContract(Name = "ResourceQueryV1Response")]
    public class ResourceQueryV1Response
    {
    }
}
