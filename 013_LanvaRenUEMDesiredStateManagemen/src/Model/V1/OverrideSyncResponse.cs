using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1
{
    /// <summary>
    /// Response of OverrideSyncV1Api.PostOverrideSync.
    /// </summary>
    [DataContract(Name = "OverrideSyncResponse")]
    public class OverrideSyncResponse
    {
    }
}
