using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    /// <summary>
    /// Request body of OverridesV2Api.OverrideResources.
    /// </summary>
    [DataContract(Name = "ResourceOverridesV2Request")]
    public class ResourceOverridesV2Request
    {
    }
}
