using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1
{
    /// <summary>
    /// Request body of EntitlementsV1Api.GetEntitlements and GetChannelEntitlements.
    /// </summary>
    [DataContract(Name = "DeviceStateRequestV1Model")]
    public class DeviceStateRequestV1Model
    {
    }
}
