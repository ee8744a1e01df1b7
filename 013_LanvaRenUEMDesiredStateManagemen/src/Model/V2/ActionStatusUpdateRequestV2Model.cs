using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    /// <summary>
    /// Request body of ActionStatusV2Api.UpdateActionStatusV2.
    /// </summary>
    [DataContract(Name = "ActionStatusUpdateRequestV2Model")]
    public class ActionStatusUpdateRequestV2Model
    {
    }
}
