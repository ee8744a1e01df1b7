using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    /// <summary>
    /// Request body of OverridesV2Api.BulkOverrideResources.
    /// </summary>
    [DataContract(Name = "BulkResourceOverridesRequestV2Model")]
    public class BulkResourceOverridesRequestV2Model
    {
    }
}
