using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    /// <summary>
    /// An admin action of an action response.
    /// </summary>
    [DataContract(Name = "AdminActionResponseV2Model")]
    public class AdminActionResponseV2Model
    {
    }
}
