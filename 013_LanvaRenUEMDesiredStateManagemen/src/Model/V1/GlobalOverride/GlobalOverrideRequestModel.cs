using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1.GlobalOverride
{
    /// <summary>
    /// Request body of GlobalOverridesV1Api.CreateGlobalOverride.
    /// </summary>
    [DataContract(Name = "GlobalOverrideRequestModel")]
    public class GlobalOverrideRequestModel
    {
    }
}
