using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    /// <summary>
    /// Action query for a resource deployment policy action.
    /// </summary>
    [DataContract(Name = "ResourceDeploymentPolicyActionRequestV2Model")]
    public class ResourceDeploymentPolicyActionRequestV2Model : ActionQueryV2Model
    {
    }
}
