using System;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.ActionsStatus
{
    /// <summary>
    /// BulkActionStatusUpdateRequest
    /// </summary>
    [DataContract]
    public class BulkActionStatusUpdateRequest
    {
        /// <summary>
        /// device_uuid
        /// </summary>
        [DataMember(Name = "device_uuid", EmitDefaultValue = false)]
        public Guid DeviceUuid { get; set; }

        /// <summary>
        /// user_uuid
        /// </summary>
        [DataMember(Name = "user_uuid", EmitDefaultValue = false)]
        public Guid UserUuid { get; set; }

        /// <summary>
        /// resource_type
        /// </summary>
        [DataMember(Name = "resource_type", EmitDefaultValue = false)]
        public ResourceType ResourceType { get; set; }

        /// <summary>
        /// current_status
        /// </summary>
        [DataMember(Name = "current_status", EmitDefaultValue = false)]
        public ActionStatus CurrentStatus { get; set; }

        /// <summary>
        /// desired_status
        /// </summary>
        [DataMember(Name = "desired_status", EmitDefaultValue = false)]
        public ActionStatus DesiredStatus { get; set; }

        /// <summary>
        /// status_reason
        /// </summary>
        [DataMember(Name = "status_reason", EmitDefaultValue = false)]
        public ActionStatusReason StatusReason { get; set; }

        /// <summary>
        /// status_reason_description
        /// </summary>
        [DataMember(Name = "status_reason_description", EmitDefaultValue = false)]
        public string StatusReasonDescription { get; set; }
    }
}
