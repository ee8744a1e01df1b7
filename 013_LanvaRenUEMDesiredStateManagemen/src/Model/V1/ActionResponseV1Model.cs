using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1
{
    /// <summary>
    /// Response of ActionsV1Api.GetActions.
    /// </summary>
    [DataContract(Name = "ActionResponseV1Model")]
    public class ActionResponseV1Model
    {
    }
}
