using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    /// <summary>
    /// Request body of EntitlementsV2Api.GetEntitlements and GetChannelEntitlements.
    /// </summary>
    [DataContract(Name = "EntitlementsRequestV2Model")]
    public class EntitlementsRequestV2Model
    {
    }
}
