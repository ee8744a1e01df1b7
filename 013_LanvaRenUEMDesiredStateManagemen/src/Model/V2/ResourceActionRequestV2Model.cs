using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    /// <summary>
    /// Action query for a resource action.
    /// </summary>
    [DataContract(Name = "ResourceActionRequestV2Model")]
    public class ResourceActionRequestV2Model : ActionQueryV2Model
    {
    }
}
