using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    /// <summary>
    /// Response of PendingActionsV2Api.GetPendingActions.
    /// </summary>
    [DataContract(Name = "PendingActionResponseV2Model")]
    public class PendingActionResponseV2Model
    {
    }
}
