using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1.Events
{
    /// <summary>
    /// Action status changes a device reports (DeviceActionEventV1Api.ActionChangeEvent).
    /// </summary>
    [DataContract(Name = "DeviceActionChangeEventRequest")]
    public class DeviceActionChangeEventRequest
    {
        public DeviceActionChangeEventRequest(DeviceContext deviceContext = default(DeviceContext), List<DeviceActionChangeModel> actionChangeEvents = default(List<DeviceActionChangeModel>))
        {
            this.DeviceContext = deviceContext;
            this.ActionChangeEvents = actionChangeEvents;
        }

        [DataMember(Name = "device_context", EmitDefaultValue = false)]
        public DeviceContext DeviceContext { get; set; }

        [DataMember(Name = "action_change_events", EmitDefaultValue = false)]
        public List<DeviceActionChangeModel> ActionChangeEvents { get; set; }
    }
}
