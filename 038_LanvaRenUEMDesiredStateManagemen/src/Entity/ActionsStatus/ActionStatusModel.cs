/*
 * Carries one action's status report for a device and user as a data contract whose members
 * serialize under snake_case names. Every member sets EmitDefaultValue = false, so an empty Guid,
 * a zero-valued enum or a null description is left out of the serialized output rather than
 * written.
 */
using System;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.ActionsStatus
{
    [DataContract]
    public class ActionStatusModel
    {
        [DataMember( Name = "device_uuid", EmitDefaultValue = false )]
        public Guid DeviceUuid { get; set; }

        [DataMember( Name = "user_uuid", EmitDefaultValue = false )]
        public Guid UserUuid { get; set; }

        [DataMember( Name = "action_uuid", EmitDefaultValue = false )]
        public Guid ActionUuid { get; set; }

        [DataMember( Name = "action_status", EmitDefaultValue = false )]
        public ActionStatus ActionStatus { get; set; }

        [DataMember( Name = "action_status_reason", EmitDefaultValue = false )]
        public ActionStatusReason ActionStatusReason { get; set; }

        [DataMember( Name = "status_reason_description", EmitDefaultValue = false )]
        public string StatusReasonDescription { get; set; }
    }
}
