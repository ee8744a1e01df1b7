using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    /// <summary>
    /// Request body of OverridesV2Api.DeleteOverridesBySource.
    /// </summary>
    [DataContract(Name = "DeleteOverridesBySourceRequestV2Model")]
    public class DeleteOverridesBySourceRequestV2Model
    {
    }
}
