using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.Events
{
    /// <summary>
    /// Request body of DeviceActionEventV2Api.ActionChangeEvent.
    /// </summary>
    [DataContract(Name = "DeviceActionChangeEventRequestV2")]
    public class DeviceActionChangeEventRequestV2
    {
    }
}
