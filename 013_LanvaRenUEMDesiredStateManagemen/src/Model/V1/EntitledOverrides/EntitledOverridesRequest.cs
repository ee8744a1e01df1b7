using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1.EntitledOverrides
{
    /// <summary>
    /// Request body of EntitledOverridesV1Api.EntitledOverrideResources.
    /// </summary>
    [DataContract(Name = "EntitledOverridesRequest")]
    public class EntitledOverridesRequest
    {
    }
}
