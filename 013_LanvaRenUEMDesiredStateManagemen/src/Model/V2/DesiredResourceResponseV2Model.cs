using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    /// <summary>
    /// A desired resource of an action response.
    /// </summary>
    [DataContract(Name = "DesiredResourceResponseV2Model")]
    public class DesiredResourceResponseV2Model
    {
    }
}
