using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    /// <summary>
    /// Request body of OverridesV2Api.BulkDeleteResourceOverrides.
    /// </summary>
    [DataContract(Name = "BulkDeleteResourceOverridesRequestV2Model")]
    public class BulkDeleteResourceOverridesRequestV2Model
    {
    }
}
