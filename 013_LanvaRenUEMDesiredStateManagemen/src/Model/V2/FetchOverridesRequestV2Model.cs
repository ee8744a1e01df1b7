using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    /// <summary>
    /// Request body of OverridesV2Api.QueryOverrides.
    /// </summary>
    [DataContract(Name = "FetchOverridesRequestV2Model")]
    public class FetchOverridesRequestV2Model
    {
    }
}
