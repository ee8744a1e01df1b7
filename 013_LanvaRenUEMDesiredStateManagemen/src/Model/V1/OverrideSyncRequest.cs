using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1
{
    /// <summary>
    /// Request body of OverrideSyncV1Api.PostOverrideSync.
    /// </summary>
    [DataContract(Name = "OverrideSyncRequest")]
    public class OverrideSyncRequest
    {
    }
}
