using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1
{
    /// <summary>
    /// Request body of OverridesV1Api.DeleteMatchingOverrides.
    /// </summary>
    [DataContract(Name = "DeleteMatchingOverridesRequestV1Model")]
    public class DeleteMatchingOverridesRequestV1Model
    {
    }
}
