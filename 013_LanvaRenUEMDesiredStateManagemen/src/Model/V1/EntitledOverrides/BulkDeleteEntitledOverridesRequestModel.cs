using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1.EntitledOverrides
{
    /// <summary>
    /// Request body of EntitledOverridesV1Api.BulkDeleteEntitledOverrides.
    /// </summary>
    [DataContract(Name = "BulkDeleteEntitledOverridesRequestModel")]
    public class BulkDeleteEntitledOverridesRequestModel
    {
    }
}
