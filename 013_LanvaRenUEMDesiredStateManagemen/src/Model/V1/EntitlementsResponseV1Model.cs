using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1
{
    /// <summary>
    /// Response of EntitlementsV1Api.GetEntitlements and GetChannelEntitlements.
    /// </summary>
    [DataContract(Name = "EntitlementsResponseV1Model")]
    public class EntitlementsResponseV1Model
    {
    }
}
