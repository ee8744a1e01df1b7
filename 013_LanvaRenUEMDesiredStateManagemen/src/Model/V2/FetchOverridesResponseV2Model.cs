using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    /// <summary>
    /// Response of OverridesV2Api.QueryOverrides.
    /// </summary>
    [DataContract(Name = "FetchOverridesResponseV2Model")]
    public class FetchOverridesResponseV2Model
    {
    }
}
