using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    /// <summary>
    /// Request body of DesiredResourceListV2Api.GetDesiredResourceList.
    /// </summary>
    [DataContract(Name = "DesiredResourceListV2Request")]
    public class DesiredResourceListV2Request
    {
    }
}
