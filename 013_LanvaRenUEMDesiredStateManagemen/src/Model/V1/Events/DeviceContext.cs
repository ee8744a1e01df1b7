using System;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1.Events
{
    /// <summary>
    /// The device and user an event is about.
    /// </summary>
    [DataContract(Name = "DeviceContext")]
    public class DeviceContext
    {
        public DeviceContext(Guid deviceUuid = default(Guid), Guid userUuid = default(Guid))
        {
            this.DeviceUuid = deviceUuid;
            this.UserUuid = userUuid;
        }

        [DataMember(Name = "device_uuid", EmitDefaultValue = true)]
        public Guid DeviceUuid { get; set; }

        [DataMember(Name = "user_uuid", EmitDefaultValue = true)]
        public Guid UserUuid { get; set; }
    }
}
