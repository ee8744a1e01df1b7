using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    /// <summary>
    /// Response of DesiredResourceListV2Api.GetDesiredResourceList.
    /// </summary>
    [DataContract(Name = "DesiredResourceListResponseV2Model")]
    public class DesiredResourceListResponseV2Model
    {
    }
}
