using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    /// <summary>
    /// Request body of PendingActionsV2Api.GetPendingActions.
    /// </summary>
    [DataContract(Name = "PendingActionsV2Request")]
    public class PendingActionsV2Request
    {
    }
}
