using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    /// <summary>
    /// A resource deployment policy action of an action response.
    /// </summary>
    [DataContract(Name = "ResourceDeploymentPolicyActionResponseV2Model")]
    public class ResourceDeploymentPolicyActionResponseV2Model
    {
    }
}
