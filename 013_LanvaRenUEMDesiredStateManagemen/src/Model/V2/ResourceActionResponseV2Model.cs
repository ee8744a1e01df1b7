using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    /// <summary>
    /// A resource action of an action response.
    /// </summary>
    [DataContract(Name = "ResourceActionResponseV2Model")]
    public class ResourceActionResponseV2Model
    {
    }
}
