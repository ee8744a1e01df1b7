using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    /// <summary>
    /// Response of EntitlementsV2Api.GetEntitlements and GetChannelEntitlements.
    /// </summary>
    [DataContract(Name = "EntitlementsResponseV2Model")]
    public class EntitlementsResponseV2Model
    {
    }
}
