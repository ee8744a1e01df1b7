using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1
{
    /// <summary>
    /// Request body of OverridesV1Api.OverrideResources.
    /// </summary>
    [DataContract(Name = "ResourceOverridesV1Request")]
    public class ResourceOverridesV1Request
    {
    }
}
