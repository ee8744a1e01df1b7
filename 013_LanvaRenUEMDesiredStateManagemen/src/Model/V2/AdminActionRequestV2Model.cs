using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    /// <summary>
    /// Action query for an admin action.
    /// </summary>
    [DataContract(Name = "AdminActionRequestV2Model")]
    public class AdminActionRequestV2Model : ActionQueryV2Model
    {
    }
}
