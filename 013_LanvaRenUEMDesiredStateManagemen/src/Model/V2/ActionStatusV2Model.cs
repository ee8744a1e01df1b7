using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    /// <summary>
    /// The action status item a bulk status fault refers to.
    /// </summary>
    [DataContract(Name = "ActionStatusV2Model")]
    public class ActionStatusV2Model
    {
    }
}
