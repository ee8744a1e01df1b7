using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1
{
    /// <summary>
    /// One entry of the request body of OverridesV1Api.DeleteOverrides.
    /// </summary>
    [DataContract(Name = "DeleteOverridesRequestV1Model")]
    public class DeleteOverridesRequestV1Model
    {
    }
}
